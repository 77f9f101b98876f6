/*
 * Two settings for the login web view: a fingerprint flag and a push notification command string.
 */
namespace obtavia.shared.MobileAppRelated.NativeAppInputModels
{
    public class LoginWebViewPageInputModel
    {
        public bool ShouldUseFingerprint { get; set; }
        public string PushNotificationCommand { get; set; }
    }
}
