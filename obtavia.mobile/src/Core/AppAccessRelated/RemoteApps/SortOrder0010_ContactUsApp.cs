/*
 * Remote app entry for the Contact Us secure message page, opened as a web view page. It is
 * offered when any entry in the access list has IsContactUs set.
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
    public class SortOrder0010_ContactUsApp : IRemoteApp
    {
        private readonly IMobileUrlRegistry mobileUrlRegistry;

        public SortOrder0010_ContactUsApp(IMobileUrlRegistry mobileUrlRegistry)
        {
            this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));
        }

        public string Title => "Contact Us via Secure Message";

        public FontImageSource IconSource => new FontImageSource
        {
            Glyph = "✉",
            FontFamily = "fas",
            Color = Colors.DarkGray
        };

        /// <summary>
        /// The registry builds the URL from a new contact-us input model. As with My Messages, the
        /// page reloads each time it appears.
        /// </summary>
        public object GetPageInputModel()
        {
            return new WebViewPageInputModel
            {
                WebUri = mobileUrlRegistry.UriFor(new ContactUsInputModel()),
                RefreshWebPageOnAppearing = true
            };
        }

        /// <summary>
        /// True if at least one entry has the flag. An empty array gives false, and a null array
        /// throws ArgumentNullException from Any.
        /// </summary>
        public bool HasAccess(AppDetail_v9[] appAccess)
        {
            return appAccess.Any(x => x.IsContactUs);
        }
    }
}
