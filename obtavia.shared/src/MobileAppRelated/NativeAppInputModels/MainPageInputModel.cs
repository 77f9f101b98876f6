/*
 * Native page model mapped to default/login; an instance from GetInputModel has a null
 * PushNotificationCommand.
 */
namespace obtavia.shared.MobileAppRelated.NativeAppInputModels
{
    public class MainPageInputModel
    {
        public string PushNotificationCommand { get; set; }
    }
}
