/*
 * Builds the user-agent strings sent to the portal. Both begin with the app name and AppInfo's
 * version string, and the HTTP client's string adds the platform in parentheses. UserAgent holds
 * the header name, not a value.
 */
namespace obtavia.mobile.Core.DeviceInfoRelated;

/// <summary>
/// The app's name, version and platform as sent to the portal.
/// </summary>
public class DeviceInfo : IDeviceInfo
{
    private readonly IPlatformDeviceInfo platformDeviceInfo;

    public DeviceInfo(IPlatformDeviceInfo platformDeviceInfo)
    {
        this.platformDeviceInfo = platformDeviceInfo ?? throw new ArgumentNullException(nameof(platformDeviceInfo));
    }

    public string UserAgent => "User-Agent";

    public string GetHttpClientUserAgent() => $"ObtaViaMobile/{GetAppVersion()} ({platformDeviceInfo.Platform})";

    public string GetWebUserAgent() => $"ObtaViaMobile/{GetAppVersion()}";

    public string GetAppVersion() => AppInfo.Current.VersionString;
}
