namespace obtavia.mobile.Core.DeviceInfoRelated;

/// <summary>
/// How the app names itself to the portal.
/// </summary>
public interface IDeviceInfo
{
    /// <summary>
    /// The name of the header that carries the user agent.
    /// </summary>
    string UserAgent { get; }
    string GetHttpClientUserAgent();
    string GetWebUserAgent();
    string GetAppVersion();
}
