using Android.Content.PM;
using obtavia.mobile.Core.AndroidRelated;
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.Entities;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Pages.AppPermissions;

namespace obtavia.mobile.Core.PermissionsRelated;

/// <summary>
/// The storage permissions the saved ID cards need, asked through the main activity. Once they were refused
/// for good, the App Permissions page shows instead of asking again.
/// </summary>
public class PermissionInfo : IPermissionInfo
{
    private const int RequestCode = 1;

    private static readonly string[] storagePermissions =
    [
        "android.permission.READ_EXTERNAL_STORAGE",
        "android.permission.WRITE_EXTERNAL_STORAGE"
    ];

    private readonly IMainActivityContainer mainActivityContainer;
    private readonly IDocumentStore documentStore;
    private readonly IPageNavigator pageNavigator;
    private TaskCompletionSource? pendingRequest;

    public PermissionInfo(IMainActivityContainer mainActivityContainer, IDocumentStore documentStore, IPageNavigator pageNavigator)
    {
        this.mainActivityContainer = mainActivityContainer ?? throw new ArgumentNullException(nameof(mainActivityContainer));
        this.documentStore = documentStore ?? throw new ArgumentNullException(nameof(documentStore));
        this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
    }

    public bool ArePermissionsSatisfied() =>
        storagePermissions.All(x => mainActivityContainer.Value.CheckSelfPermission(x) == Permission.Granted);

    /// <summary>
    /// Android offers no rationale before the first request and after a refusal for good, so the request
    /// made before tells the two apart.
    /// </summary>
    public bool HasPermissionBeenDeniedBefore()
    {
        var hasRequestedPermissions = false;
        documentStore.UnitOfWork(session => hasRequestedPermissions = session.Get<UserAccount>().HasRequestedPermissions);

        return hasRequestedPermissions
               && !ArePermissionsSatisfied()
               && !storagePermissions.Any(mainActivityContainer.Value.ShouldShowRequestPermissionRationale);
    }

    public async Task RequestPermissions()
    {
        if (HasPermissionBeenDeniedBefore())
        {
            await pageNavigator.UpdateMainPage(new AppPermissions.InputModel());
            return;
        }

        pendingRequest = new TaskCompletionSource();
        mainActivityContainer.Value.RequestPermissions(storagePermissions, RequestCode);
        await pendingRequest.Task;
        documentStore.UnitOfWork(session => session.Get<UserAccount>().HasRequestedPermissions = true);
    }

    public void OnRequestPermissionsResult() => pendingRequest?.TrySetResult();
}
