/*
 * Dashboard button that logs the user out. It has a fixed title and icon, and its tap action logs
 * the tap, resets navigation to a new main page, then posts a logout request.
 */
using System;
using System.Threading.Tasks;
using obtavia.mobile.Core.HttpRelated;
using Microsoft.Maui.Controls;
using Microsoft.Extensions.Logging;
using obtavia.shared.MobileAppRelated.ApiInputModels;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;
using obtavia.mobile.Core.Navigation;
using Microsoft.Maui.Graphics;
using obtavia.shared.MobileAppRelated.WebAppInputModels;

namespace obtavia.mobile.Core.AppAccessRelated.DashboardButtons
{
    public class LogoutDashboardButton : DashboardButton
    {
        private readonly IHttpClient httpClient;
        private readonly ILogger<LogoutDashboardButton> logger;
        private readonly IPageNavigator pageNavigator;

        public LogoutDashboardButton(IHttpClient httpClient, ILogger<LogoutDashboardButton> logger, IPageNavigator pageNavigator)
        {
            this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
        }

        public override string Title => "Logout";

        /// <summary>
        /// Each read of this property builds a new icon object, and each read of OnTapAction
        /// returns a new delegate.
        /// </summary>
        public override FontImageSource IconSource => new FontImageSource
        {
            Glyph = "\uf2f5",
            FontFamily = "fas",
            Color = Colors.DarkGray
        };

        public override Func<Task> OnTapAction => async () =>
        {
            logger.LogInformation("Nav Button / Logout");

            // Navigation runs before the logout request, so the screen changes even if the post is
            // slow or fails. The LogoutResponse result is discarded.
            await pageNavigator.UpdateMainPage(new MainPageInputModel());

            await httpClient.Post<LogoutResponse>(new Logout());
        };
    }
}
