/*
 * One app entry a user can open. It has a title and an icon, gives the page input model to
 * navigate to, and checks itself against the API-supplied access list.
 */
using Microsoft.Maui.Controls;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;
using obtavia.shared.MobileAppRelated.WebAppInputModels;

namespace obtavia.mobile.Core.AppAccessRelated.RemoteApps
{
    public interface IRemoteApp
    {
        string Title { get; }

        FontImageSource IconSource { get; }

        object GetPageInputModel();

        bool HasAccess(AppDetail_v9[] appAccess);
    }
}
