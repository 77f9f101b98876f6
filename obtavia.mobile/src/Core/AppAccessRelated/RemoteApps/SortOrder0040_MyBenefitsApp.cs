/*
 * Remote app entry for the My Benefits web page. It opens a web view at the registry's URL for the
 * benefits home input model.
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
    public class SortOrder0040_MyBenefitsApp : IRemoteApp
    {
        private readonly IMobileUrlRegistry mobileUrlRegistry;

        public SortOrder0040_MyBenefitsApp(IMobileUrlRegistry mobileUrlRegistry)
        {
            this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));
        }

        public string Title => "My Benefits";

        public FontImageSource IconSource => new FontImageSource
        {
            Glyph = "\uf469",
            FontFamily = "fas",
            Color = Colors.DarkGray
        };

        /// <summary>
        /// A new input model and URL are built on every call, and reload-on-appearing is not set.
        /// </summary>
        public object GetPageInputModel()
        {
            return new WebViewPageInputModel
            {
                WebUri = mobileUrlRegistry.UriFor(new MyBenefitsHomeInputModel())
            };
        }

        /// <summary>
        /// Grants access if any entry has IsMyBenefits set. An empty array gives false, and a null
        /// array throws ArgumentNullException.
        /// </summary>
        public bool HasAccess(AppDetail_v9[] appAccess)
        {
            return appAccess.Any(x => x.IsMyBenefits);
        }
    }
}
