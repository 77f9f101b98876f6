using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.Entities;

namespace obtavia.mobile.Core.PushNotifications;

/// <summary>
/// Keeps a new push token for the next log-in to post to the portal.
/// </summary>
public class PushNotificationTokenRefresher : IPushNotificationTokenRefresher
{
    private readonly IDocumentStore documentStore;

    public PushNotificationTokenRefresher(IDocumentStore documentStore)
    {
        this.documentStore = documentStore ?? throw new ArgumentNullException(nameof(documentStore));
    }

    public Task Refresh(string token) => documentStore.UnitOfWorkAsync(session =>
    {
        session.Get<UserAccount>().PushNotificationNewToken = token;
        return session.CompletedTask;
    });
}
