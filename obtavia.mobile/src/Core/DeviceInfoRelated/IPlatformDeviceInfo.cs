namespace obtavia.mobile.Core.DeviceInfoRelated;

/// <summary>
/// The platform the app runs on, as the portal knows it.
/// </summary>
public interface IPlatformDeviceInfo
{
    string Platform { get; }
}
