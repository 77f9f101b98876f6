namespace obtavia.mobile.Core.MyMessagesAppRelated;

/// <summary>
/// Registered; nothing calls it yet.
/// </summary>
public interface ICurrentThread
{
}
