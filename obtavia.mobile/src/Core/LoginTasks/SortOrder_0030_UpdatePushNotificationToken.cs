/*
 * Posts a pending push notification token to the server during login, then marks it as registered.
 * It reads the UserAccount in one unit of work and stops when no new token is stored. Otherwise it
 * posts the token with the device platform, and in a second unit of work calls TokenHasBeenUpdated
 * only when the response is valid.
 */
using Microsoft.Extensions.Logging;
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.DeviceInfoRelated;
using obtavia.mobile.Core.Entities;
using obtavia.mobile.Core.HttpRelated;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.ApiInputModels;

namespace obtavia.mobile.Core.LoginTasks;

/// <summary>
/// This will only run if there is a new push notification token available to be sent.
/// </summary>
public class SortOrder_0030_UpdatePushNotificationToken : IAsyncLoginTask
{
    private readonly IHttpClient httpClient;
    private readonly IDocumentStore documentStore;
    private readonly IPlatformDeviceInfo platformDeviceInfo;
    private readonly ILogger<SortOrder_0030_UpdatePushNotificationToken> logger;

    public SortOrder_0030_UpdatePushNotificationToken(
        IHttpClient httpClient,
        IDocumentStore documentStore,
        IPlatformDeviceInfo platformDeviceInfo,
        ILogger<SortOrder_0030_UpdatePushNotificationToken> logger)
    {
        // Each dependency is checked here, so a missing registration fails at construction rather
        // than during Execute.
        ArgumentNullException.ThrowIfNull(httpClient);
        ArgumentNullException.ThrowIfNull(documentStore);
        ArgumentNullException.ThrowIfNull(platformDeviceInfo);
        ArgumentNullException.ThrowIfNull(logger);

        this.httpClient = httpClient;
        this.documentStore = documentStore;
        this.platformDeviceInfo = platformDeviceInfo;
        this.logger = logger;
    }

    public async Task Execute()
    {
        // Assigned inside the first unit of work, and used by both the post and the second unit of
        // work.
        UserAccount userAccount = null!;

        await documentStore.UnitOfWorkAsync(session =>
        {
            userAccount = session.Get<UserAccount>();
            return session.CompletedTask;
        });

        // Null, empty or whitespace-only tokens all count as nothing to send.
        if (string.IsNullOrWhiteSpace(userAccount.PushNotificationNewToken))
            return;

        this.logger.LogInformation("PushToken / Posting an updated token to the server");

        // The body pairs the new token with the platform reported by the device info service.
        var apiResponse = await httpClient.Post<PushNotificationTokenAddNewResponse>(
            new PushNotificationTokenAddNew
            {
                PushNotificationNewToken = userAccount.PushNotificationNewToken,
                Platform = this.platformDeviceInfo.Platform
            });

        // If the response is invalid, the account is left unchanged, so the token is still present
        // and the next run posts it again.
        await documentStore.UnitOfWorkAsync(session =>
        {
            // Mark the token as the latest token we have registered with the server
            if (apiResponse.IsValid())
                userAccount.TokenHasBeenUpdated();

            return session.CompletedTask;
        });
    }
}
