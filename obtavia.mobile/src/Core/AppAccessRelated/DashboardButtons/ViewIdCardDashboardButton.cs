/*
 * Dashboard button for saved ID cards. Tapping it opens the saved ID cards page inside the flyout.
 * ShouldShowIdCardButton returns the ShouldShowIdCardButton flag of the stored user account.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.Navigation;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;

namespace obtavia.mobile.Core.AppAccessRelated.DashboardButtons
{
    public class ViewIdCardDashboardButton : DashboardButton
    {
        private readonly ILogger<ViewIdCardDashboardButton> logger;
        private readonly IPageNavigator pageNavigator;
        private readonly IDocumentStore documentStore;

        public ViewIdCardDashboardButton(
            ILogger<ViewIdCardDashboardButton> logger,
            IPageNavigator pageNavigator,
            IDocumentStore documentStore)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
            this.documentStore = documentStore ?? throw new ArgumentNullException(nameof(documentStore));
        }

        public override string Title => "View ID Card";

        public override FontImageSource IconSource => new FontImageSource
        {
            Glyph = "\uf09d",
            FontFamily = "fas",
            Color = Colors.DarkGray
        };

        public override Func<Task> OnTapAction => async () =>
        {
            logger.LogInformation("Nav Button / View Id Card");

            // Uses the flyout update, whereas logout replaces the whole main page.
            await pageNavigator.UpdateMainPageFlyout(new SavedIdCardsPageInputModel());
        };

        public async Task<bool> ShouldShowIdCardButton()
        {
            // The callback below captures this local, which is read only after the awaited unit of
            // work returns; false is only its starting value.
            bool shouldShowIdCardButton = false;

            await documentStore.UnitOfWorkAsync(session =>
            {
                var userData = session.Get<Entities.UserAccount>();

                shouldShowIdCardButton = userData.ShouldShowIdCardButton;

                // The callback has to return a task. Because the read is synchronous, it returns
                // the session's already completed task.
                return session.CompletedTask;
            });

            return shouldShowIdCardButton;
        }
    }
}
