/*
 * Remote app entry for the My Messages web page. Access depends on the IsMyMessages flag in the
 * API's app list.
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
    public class SortOrder0030_MyMessagesApp : IRemoteApp
    {
        private readonly IMobileUrlRegistry mobileUrlRegistry;

        public SortOrder0030_MyMessagesApp(IMobileUrlRegistry mobileUrlRegistry)
        {
            this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));
        }

        public string Title => "My Messages";

        public FontImageSource IconSource => new FontImageSource
        {
            Glyph = "\uf075",
            FontFamily = "fas",
            Color = Colors.DarkGray
        };

        public object GetPageInputModel()
        {
            // This page is set to reload each time it appears, like Contact Us. The other entries
            // leave that setting unset.
            return new WebViewPageInputModel
            {
                WebUri = mobileUrlRegistry.UriFor(new MyMessagesHomeInputModel()),
                RefreshWebPageOnAppearing = true
            };
        }

        /// <summary>
        /// True as soon as one entry has IsMyMessages. For example, an array of three entries where
        /// only the last is flagged still grants access.
        /// </summary>
        public bool HasAccess(AppDetail_v9[] appAccess)
        {
            return appAccess.Any(x => x.IsMyMessages);
        }
    }
}
