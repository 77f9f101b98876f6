/*
 * Declares one asynchronous refresh that takes a push notification token string.
 */
namespace obtavia.mobile.Core.PushNotifications;

public interface IPushNotificationTokenRefresher
{
    Task Refresh(string token);
}
