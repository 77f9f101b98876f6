/*
 * Checks whether permissions are satisfied or were denied before, requests them, and handles the
 * result.
 */
namespace obtavia.mobile.Core.PermissionsRelated;

public interface IPermissionInfo
{
    bool ArePermissionsSatisfied();
    bool HasPermissionBeenDeniedBefore();
    Task RequestPermissions();
    void OnRequestPermissionsResult();
}
