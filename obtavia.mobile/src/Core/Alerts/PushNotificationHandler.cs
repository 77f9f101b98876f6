/*
 * Routes a tapped push notification by its command name. A signed-in user is taken to the page
 * that the resolved command chooses, shown inside the flyout. Otherwise the main page is rebuilt
 * with the command name stored on its input model.
 */
using System;
using System.Threading.Tasks;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Core.PushNotifications;
using obtavia.mobile.Core.Security;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;

namespace obtavia.mobile.Core.Alerts
{
    public class PushNotificationHandler
    {
        private readonly IPageNavigator pageNavigator;
        private readonly AuthenticationQuery authenticationQuery;
        private readonly PushNotificationCommandResolver pushNotificationCommandResolver;

        public PushNotificationHandler(
            IPageNavigator pageNavigator,
            AuthenticationQuery authenticationQuery,
            PushNotificationCommandResolver pushNotificationCommandResolver)
        {
            this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
            this.authenticationQuery = authenticationQuery ?? throw new ArgumentNullException(nameof(authenticationQuery));
            this.pushNotificationCommandResolver = pushNotificationCommandResolver ?? throw new ArgumentNullException(nameof(pushNotificationCommandResolver));
        }

        public async Task Clicked(string commandName)
        {
            // The resolver maps the name to a command object, which supplies the input model for
            // the page to show. The return stops the signed-out path from also running.
            if(authenticationQuery.IsUserAuthenticated())
            {
                var pageInputModel = await pushNotificationCommandResolver.GetCommand(commandName).GetCurrentMainPageInputModel();
                await pageNavigator.UpdateMainPageFlyout(pageInputModel);
                return;
            }

            // This replaces the whole main page rather than only the flyout detail.
            await pageNavigator.UpdateMainPage(new MainPageInputModel
            {
                PushNotificationCommand = commandName
            });
        }
    }
}
