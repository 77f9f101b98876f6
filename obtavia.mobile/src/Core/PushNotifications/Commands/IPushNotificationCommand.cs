/*
 * ShouldUse matches a command by name, and the main page input model it yields may be null.
 */
namespace obtavia.mobile.Core.PushNotifications.Commands;

public interface IPushNotificationCommand
{
    bool ShouldUse(string commandName);
    Task<object?> GetCurrentMainPageInputModel(CancellationToken? token = null);
}
