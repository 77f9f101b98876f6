/*
 * Holds a nullable push notification command string and a biometrics flag as settable state.
 */
namespace obtavia.mobile.Core.IOC;

public interface IDeepLinkState
{
    public string? PushNotificationCommandString { get; set; }
    bool ShouldUseBiometrics { get; set; }
}
