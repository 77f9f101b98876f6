namespace obtavia.mobile.Core.DeviceInfoRelated;

/// <summary>
/// The Android platform.
/// </summary>
public class PlatformDeviceInfo : IPlatformDeviceInfo
{
    public string Platform => "Android";
}
