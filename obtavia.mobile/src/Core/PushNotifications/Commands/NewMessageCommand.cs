/*
 * Answers the new-message command name, matched case-insensitively, with the My Messages home
 * input model. The token argument is ignored.
 */
using obtavia.shared;
using obtavia.shared.MobileAppRelated.WebAppInputModels;

namespace obtavia.mobile.Core.PushNotifications.Commands;

/// <summary>
/// A new message opens My Messages.
/// </summary>
public class NewMessageCommand : IPushNotificationCommand
{
    public bool ShouldUse(string commandName) => string.Equals(commandName, Constants.NewMessageCommand, StringComparison.OrdinalIgnoreCase);

    public Task<object?> GetCurrentMainPageInputModel(CancellationToken? token = null) => Task.FromResult<object?>(new MyMessagesHomeInputModel());
}
