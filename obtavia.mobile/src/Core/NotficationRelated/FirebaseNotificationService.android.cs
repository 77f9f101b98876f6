/*
 * Receives Firebase Cloud Messaging callbacks on Android. A new registration token is passed to
 * the app's registered token refresher. Each incoming message is turned into a local notification
 * that opens MainActivity when tapped.
 */
using Firebase.Messaging;
using obtavia.mobile.Core.IOC;
using obtavia.mobile.Core.PushNotifications;
using Microsoft.Extensions.DependencyInjection;
using Android.App;
using Android.Content;
namespace obtavia.mobile.Core.NotficationRelated
{
	[Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
	public class FirebaseMessaging : FirebaseMessagingService
	{
		public override async void OnNewToken(string newToken)
		{
			base.OnNewToken(newToken);
			// The refresher is resolved from the shared container on every token change, and
			// GetRequiredService throws if none is registered.
			IPushNotificationTokenRefresher pushNotificationTokenRefresher = ServiceContainer.ServiceProvider.GetRequiredService<IPushNotificationTokenRefresher>();
			await pushNotificationTokenRefresher.Refresh(newToken);
		}

		public override void OnMessageReceived(RemoteMessage remoteMessage)
		{
			RemoteMessage.Notification notification = remoteMessage.GetNotification();
			Context context = Android.App.Application.Context;
			Intent activityIntent = new Intent(notification.ClickAction, null, context, typeof(MainActivity));
			PendingIntent resultPendingIntent = PendingIntent.GetActivity(context, 1, activityIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

			// Posts to the "ObtaVia_Notifications" channel, and SetAutoCancel dismisses the
			// notification once it is tapped.
			Notification.Builder notificationBuilder = new Notification.Builder(context, "ObtaVia_Notifications")
				.SetContentTitle(notification.Title)
				.SetContentText(notification.Body)
				.SetAutoCancel(true)
				.SetContentIntent(resultPendingIntent);

			notificationBuilder = notificationBuilder.SetSmallIcon(2131230897);

			NotificationManager? notificationManager = NotificationManager.FromContext(context);
			// Every message uses id 0, so a new notification replaces the one already shown
			// instead of stacking.
			notificationManager?.Notify(0, notificationBuilder.Build());
		}
	}
}
