/*
 * Claims blank push command names and answers with the dashboard's input model for the main page.
 */
using obtavia.shared.MobileAppRelated.WebAppInputModels;

namespace obtavia.mobile.Core.PushNotifications.Commands;

/// <summary>
/// Without a push notification the dashboard opens.
/// </summary>
public class NoPushNotificationExists : IPushNotificationCommand
{
    /// <summary>
    /// Null, empty and whitespace-only names all match.
    /// </summary>
    public bool ShouldUse(string commandName) => string.IsNullOrWhiteSpace(commandName);

    public Task<object?> GetCurrentMainPageInputModel(CancellationToken? token = null) => Task.FromResult<object?>(new MyDashboardInputModel());
}
