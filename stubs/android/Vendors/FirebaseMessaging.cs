// Stand-in for Xamarin.Firebase.Messaging (not served here): tokens and messages come from the device.
namespace Firebase.Messaging
{
    /// <summary>
    /// Derives from Application in this stub; the real FirebaseMessagingService is an Android
    /// Service.
    /// </summary>
    public class FirebaseMessagingService : Android.App.Application
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage
    {
        readonly Notification notification;

        public RemoteMessage(string? title, string? body, string? clickAction) => notification = new Notification(title, body, clickAction);

        public Notification GetNotification() => notification;

        public class Notification
        {
            public Notification(string? title, string? body, string? clickAction)
            {
                Title = title;
                Body = body;
                ClickAction = clickAction;
            }

            public string? Title { get; }
            public string? Body { get; }
            public string? ClickAction { get; }
        }
    }
}
