/*
 * Exchanges the portal's login token through the sign-in API and returns false, storing nothing,
 * when the response is invalid. On success it records the server account ID and, if biometrics are
 * on, keeps the token in the secure store. It then runs every login task and opens the flyout
 * dashboard at the page chosen by the push notification command. True comes back only after all of
 * these steps finish.
 */
using Microsoft.Extensions.Logging;
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.EncryptionRelated;
using obtavia.mobile.Core.Entities;
using obtavia.mobile.Core.HttpRelated;
using obtavia.mobile.Core.LoginTasks;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Core.PushNotifications;
using obtavia.shared;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated.ApiInputModels;

namespace obtavia.mobile.Core.Security;

/// <summary>
/// Signs in with a token from the portal's web login, runs the login tasks and opens the dashboard at the
/// page a pending push notification asks for.
/// </summary>
public class AuthService : IAuthService
{
    private readonly IHttpClient httpClient;
    private readonly IDocumentStore documentStore;
    private readonly ISecureStore secureStore;
    private readonly IEnumerable<IAsyncLoginTask> loginTasks;
    private readonly PushNotificationCommandResolver pushNotificationCommandResolver;
    private readonly IPageNavigator pageNavigator;
    private readonly ILogger<AuthService> logger;

    public AuthService(IHttpClient httpClient, IDocumentStore documentStore, ISecureStore secureStore, IEnumerable<IAsyncLoginTask> loginTasks,
        PushNotificationCommandResolver pushNotificationCommandResolver, IPageNavigator pageNavigator, ILogger<AuthService> logger)
    {
        this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        this.documentStore = documentStore ?? throw new ArgumentNullException(nameof(documentStore));
        this.secureStore = secureStore ?? throw new ArgumentNullException(nameof(secureStore));
        this.loginTasks = loginTasks ?? throw new ArgumentNullException(nameof(loginTasks));
        this.pushNotificationCommandResolver = pushNotificationCommandResolver ?? throw new ArgumentNullException(nameof(pushNotificationCommandResolver));
        this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<bool> LoginWithToken(string authToken, bool biometricsEnabled, string pushNotificationCommandString)
    {
        var response = await httpClient.Get<SignIn_v4Response>(new SignIn_v6 { Token = authToken });
        if (!response.IsValid())
            return false;

        logger.LogInformation("Login / Signed in");

        // The secure-store write happens inside the same unit of work as the account changes. With
        // biometrics off, nothing here clears a token or flag stored earlier; the flag is only
        // ever set to true.
        await documentStore.UnitOfWorkAsync(async session =>
        {
            var userAccount = session.Get<UserAccount>();
            userAccount.ServerUserAccountId = response.ResponseDto!.ServerUserAccountId;
            if (biometricsEnabled)
            {
                await secureStore.Store(Constants.DORVODORMobileAuthTokenName, authToken);
                userAccount.IsFingerprintEnabled = true;
            }
        });

        // Tasks run one at a time, sorted by class name, so their order does not depend on
        // registration order. A task named AlphaTask runs before BetaTask. An exception stops the
        // remaining tasks and propagates instead of returning a result.
        foreach (var loginTask in loginTasks.OrderBy(x => x.GetType().Name))
            await loginTask.Execute();

        // The command string picks the first dashboard page. The new-message name, for instance,
        // yields MyMessagesHomeInputModel, which UpdateMainPageFlyout turns into a page or a web
        // view.
        var pageInputModel = await pushNotificationCommandResolver.GetCommand(pushNotificationCommandString)!.GetCurrentMainPageInputModel();
        await pageNavigator.UpdateMainPageFlyout(pageInputModel!);

        return true;
    }
}
