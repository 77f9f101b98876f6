/*
 * Mutable holder for a push command string and a biometrics flag, shared as a singleton.
 */
namespace obtavia.mobile.Core.IOC;

public class DeepLinkState : IDeepLinkState
{
    public string? PushNotificationCommandString
    {
        get;
        set;
    }

    public bool ShouldUseBiometrics
    {
        get;
        set;
    }
}
