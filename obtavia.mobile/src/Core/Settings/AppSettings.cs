using Microsoft.Maui.Storage;
using obtavia.shared.Settings;

namespace obtavia.mobile.Core.Settings;

/// <summary>
/// The app's settings. The portal's address comes from the OBTAVIA_BASE_URI setting.
/// </summary>
public class AppSettings : IBaseObtaViaUri
{
#if DEBUG
    public static bool InDebugMode => true;
#else
    public static bool InDebugMode => false;
#endif

    public static Color LinkYellowColor { get; } = Color.FromArgb("#FFD54F");

    public Uri BaseObtaViaUriValue { get; } = new(Environment.GetEnvironmentVariable("OBTAVIA_BASE_URI")
        ?? throw new InvalidOperationException("Set OBTAVIA_BASE_URI to the portal's address."));

    public TimeSpan SessionTimeout { get; } = TimeSpan.FromMinutes(15);

    public string IdCardFolder => Path.Combine(FileSystem.AppDataDirectory, "IdCards");

    public string DownloadFolder => Path.Combine(FileSystem.CacheDirectory, "Downloads");

    public string AndroidAppStoreLink => $"https://play.google.com/store/apps/details?id={AppInfo.Current.PackageName}";

    public string iOSAppStoreLink => $"https://apps.apple.com/search?term={AppInfo.Current.Name}";
}
