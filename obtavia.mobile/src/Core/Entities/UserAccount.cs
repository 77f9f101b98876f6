namespace obtavia.mobile.Core.Entities;

/// <summary>
/// The member's record on this device, one per install.
/// </summary>
public class UserAccount
{
    public Guid Id { get; set; }

    public Guid ServerUserAccountId { get; set; }

    public bool IsFingerprintEnabled { get; set; }

    public bool ShouldShowIdCardButton { get; set; }

    /// <summary>
    /// A token from the push service that the server has not been given yet.
    /// </summary>
    public string? PushNotificationNewToken { get; set; }

    public string? PushNotificationRegisteredToken { get; set; }

    public DateTime? SleepTime { get; set; }

    public bool HasRequestedPermissions { get; set; }

    /// <summary>
    /// True until the account is first saved.
    /// </summary>
    public bool IsTransient() => Id == Guid.Empty;

    public void TokenHasBeenUpdated()
    {
        PushNotificationRegisteredToken = PushNotificationNewToken;
        PushNotificationNewToken = null;
    }
}
