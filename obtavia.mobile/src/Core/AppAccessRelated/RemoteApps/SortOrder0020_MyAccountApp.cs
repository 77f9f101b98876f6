/*
 * Remote app entry for the My Account web page. It maps to a web view page whose URL the registry
 * builds from a My Account home input model.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;
using obtavia.shared.MobileAppRelated.WebAppInputModels;
using Microsoft.Maui.Graphics;

namespace obtavia.mobile.Core.AppAccessRelated.RemoteApps
{
    public class SortOrder0020_MyAccountApp : IRemoteApp
    {
        private readonly IMobileUrlRegistry mobileUrlRegistry;

        public SortOrder0020_MyAccountApp(IMobileUrlRegistry mobileUrlRegistry)
        {
            this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));
        }

        public string Title => "My Account";

        public FontImageSource IconSource => new FontImageSource
        {
            Glyph = "\uf007",
            FontFamily = "fas",
            Color = Colors.DarkGray
        };

        /// <summary>
        /// RefreshWebPageOnAppearing is left unset here, unlike Contact Us and My Messages.
        /// </summary>
        public object GetPageInputModel()
        {
            return new WebViewPageInputModel
            {
                WebUri = mobileUrlRegistry.UriFor(new MyAccountHomeInputModel())
            };
        }

        /// <summary>
        /// Granted when any access entry has IsMyAccount set; an empty array yields false and a
        /// null array throws.
        /// </summary>
        public bool HasAccess(AppDetail_v9[] appAccess)
        {
            return appAccess.Any(x => x.IsMyAccount);
        }
    }
}
