/*
 * AppSleep stamps the current time on the stored account, and AppResume reads it back. If the
 * member is still signed in and was away longer than SessionTimeout, the main page is replaced
 * with the MainPageInputModel page. Replacing the flyout shell this way also ends the signed-in
 * state that AuthenticationQuery reports.
 */
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.Entities;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Core.Security;
using obtavia.mobile.Core.Settings;
using obtavia.mobile.Core.Utils;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;

namespace obtavia.mobile.Core.TimeoutRelated;

/// <summary>
/// Ends a signed-in session that was asleep longer than the session timeout.
/// </summary>
public class TimeoutManager
{
    private readonly IDocumentStore documentStore;
    private readonly AppSettings appSettings;
    private readonly AuthenticationQuery authenticationQuery;
    private readonly IPageNavigator pageNavigator;

    public TimeoutManager(IDocumentStore documentStore, AppSettings appSettings, AuthenticationQuery authenticationQuery, IPageNavigator pageNavigator)
    {
        this.documentStore = documentStore ?? throw new ArgumentNullException(nameof(documentStore));
        this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
        this.authenticationQuery = authenticationQuery ?? throw new ArgumentNullException(nameof(authenticationQuery));
        this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
    }

    public void AppSleep()
    {
        // Reading the time through SystemTime lets the clock be replaced.
        documentStore.UnitOfWork(session => session.Get<UserAccount>().SleepTime = SystemTime.Now());
    }

    public async Task AppResume()
    {
        DateTime? sleepTime = null;
        documentStore.UnitOfWork(session => sleepTime = session.Get<UserAccount>().SleepTime);

        // With no recorded sleep time the subtraction yields null, and the comparison is then
        // false, so nothing happens. With the 15-minute timeout, sleeping at 10:00 and resuming at
        // 10:16 signs the member out, while resuming at exactly 10:15 does not, because the
        // comparison is strict.
        if (authenticationQuery.IsUserAuthenticated() && SystemTime.Now() - sleepTime > appSettings.SessionTimeout)
        {
            await pageNavigator.UpdateMainPage(new MainPageInputModel());
        }
    }
}
