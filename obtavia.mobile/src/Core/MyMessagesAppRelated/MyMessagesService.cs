namespace obtavia.mobile.Core.MyMessagesAppRelated;

/// <summary>
/// Registered for the My Messages app; nothing calls it yet.
/// </summary>
public class MyMessagesService
{
}
