namespace obtavia.mobile.Core.Utils;

/// <summary>
/// The app's clock; replaceable, DateTime.Now by default.
/// </summary>
public static class SystemTime
{
    public static Func<DateTime> Now { get; set; } = () => DateTime.Now;
}
