/*
 * Remote app entry for the My Work History web page. It opens as a web view and depends on the
 * IsMyWorkHistory access flag.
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
    public class SortOrder0060_MyWorkHistoryApp : IRemoteApp
    {
        private readonly IMobileUrlRegistry mobileUrlRegistry;

        public SortOrder0060_MyWorkHistoryApp(IMobileUrlRegistry mobileUrlRegistry)
        {
            this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));
        }

        public string Title => "My Work History";

        public FontImageSource IconSource => new FontImageSource
        {
            Glyph = "\uf016",
            FontFamily = "fas",
            Color = Colors.DarkGray
        };

        /// <summary>
        /// The URI comes from the registry for a new work history home input model, and the page is
        /// not set to reload on appearing.
        /// </summary>
        public object GetPageInputModel()
        {
            return new WebViewPageInputModel
            {
                WebUri = mobileUrlRegistry.UriFor(new MyWorkHistoryHomeInputModel())
            };
        }

        /// <summary>
        /// Any single entry with IsMyWorkHistory grants access. An empty array gives false, and a
        /// null array throws.
        /// </summary>
        public bool HasAccess(AppDetail_v9[] appAccess)
        {
            return appAccess.Any(x => x.IsMyWorkHistory);
        }
    }
}
