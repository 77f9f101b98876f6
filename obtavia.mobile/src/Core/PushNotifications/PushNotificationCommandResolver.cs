using obtavia.mobile.Core.PushNotifications.Commands;

namespace obtavia.mobile.Core.PushNotifications;

/// <summary>
/// Finds the command that handles a push notification's command name.
/// </summary>
public class PushNotificationCommandResolver
{
    private readonly IEnumerable<IPushNotificationCommand> pushNotificationCommands;

    public PushNotificationCommandResolver(IEnumerable<IPushNotificationCommand> pushNotificationCommands)
    {
        this.pushNotificationCommands = pushNotificationCommands ?? throw new ArgumentNullException(nameof(pushNotificationCommands));
    }

    /// <summary>
    /// The first registered command that takes commandName, or null when none does.
    /// </summary>
    public IPushNotificationCommand? GetCommand(string? commandName) =>
        pushNotificationCommands.FirstOrDefault(x => x.ShouldUse(commandName!));
}
