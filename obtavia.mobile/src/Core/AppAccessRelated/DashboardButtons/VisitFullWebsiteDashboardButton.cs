/*
 * Defines a dashboard button with a fixed title and icon whose tap logs the action and hands
 * navigation to the injected full-website navigator.
 */
using System;
using System.Threading.Tasks;
using obtavia.shared.MobileAppRelated.WebAppInputModels;
using obtavia.mobile.Core.Navigation;
using Microsoft.Maui.Controls;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Graphics;

namespace obtavia.mobile.Core.AppAccessRelated.DashboardButtons
{
    /// <summary>
    /// Dashboard button that leaves the app's section list for the full website home.
    /// </summary>
    public class VisitFullWebsiteDashboardButton : DashboardButton
    {
        private readonly ILogger<VisitFullWebsiteDashboardButton> logger;
        private readonly IVisitFullWebsiteNavigator visitFullWebsiteNavigator;

        /// <summary>
        /// Both dependencies are required; a null for either throws ArgumentNullException here
        /// rather than at the first tap.
        /// </summary>
        public VisitFullWebsiteDashboardButton(ILogger<VisitFullWebsiteDashboardButton> logger, IVisitFullWebsiteNavigator visitFullWebsiteNavigator)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.visitFullWebsiteNavigator = visitFullWebsiteNavigator ?? throw new ArgumentNullException(nameof(visitFullWebsiteNavigator));
        }

        public override string Title => "Visit Full Website";

        /// <summary>
        /// A new FontImageSource is built on every read, so callers never share one instance.
        /// </summary>
        public override FontImageSource IconSource => new FontImageSource
        {
            Glyph = "\uf08e",
            FontFamily = "fas",
            Color = Colors.DarkGray
        };

        /// <summary>
        /// Awaiting this delegate writes the log entry first, so an exception from navigation
        /// reaches the awaiting caller only after the entry is written.
        /// </summary>
        public override Func<Task> OnTapAction => async () =>
        {
            logger.LogInformation("Nav Button / Visit Full Website");

            await visitFullWebsiteNavigator.NavigateToWebsiteHome();
        };
    }
}
