/*
 * Registers the app's services, pages and view models with the MAUI builder's container, and sets
 * up an HTTP client named after IHttpClient. Singletons hold shared state such as settings,
 * cookies, secure storage and deep-link data. Services, pages and login tasks are transient, so
 * each resolution builds a new instance. Several implementations of IPushNotificationCommand,
 * IAsyncLoginTask and IRemoteApp share one interface, so a consumer that resolves an IEnumerable
 * of one of them receives every implementation in registration order. The client's primary handler
 * uses the cookie container supplied by the singleton cookie store.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using obtavia.mobile.Core.Alerts;
using obtavia.mobile.Core.AppAccessRelated;
using obtavia.mobile.Core.AppAccessRelated.RemoteApps;
using obtavia.mobile.Core.AppAccessRelated.DashboardButtons;
using obtavia.mobile.Core.Cookies;
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.DeviceFingerprintRelated;
using obtavia.mobile.Core.DeviceInfoRelated;
using obtavia.mobile.Core.EncryptionRelated;
using obtavia.mobile.Core.FileIO;
using obtavia.mobile.Core.HttpRelated;
using obtavia.mobile.Core.LoginTasks;
using obtavia.mobile.Core.MyMessagesAppRelated;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Core.PermissionsRelated;
using obtavia.mobile.Core.PushNotifications;
using obtavia.mobile.Core.PushNotifications.Commands;
using obtavia.mobile.Core.Security;
using obtavia.mobile.Core.SerializationRelated;
using obtavia.mobile.Core.Settings;
using obtavia.mobile.Core.TimeoutRelated;
using obtavia.mobile.Core.Validation;
using obtavia.mobile.Pages.AboutUs;
using obtavia.mobile.Pages.AppPermissions;
using obtavia.mobile.Pages.SaveIdCards;
using obtavia.mobile.Pages.WebView;
using obtavia.mobile.Shells;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.Settings;

namespace obtavia.mobile.Core.IOC;

public static class ContainerRegistry
{
    /// <summary>
    /// Extension method on MauiAppBuilder that returns the same builder, so it can be chained with
    /// other setup calls.
    /// </summary>
    public static MauiAppBuilder RegisterServices(this MauiAppBuilder source)
    {
        source.AddDataStore();
        
        source.Services.AddSingleton<IPageNavigator, PageNavigator>();
        source.Services.AddSingleton<IAlerter, Alerter>();
        source.Services.AddSingleton<IDeviceFingerprint, DeviceFingerprint>();
        source.Services.AddSingleton<ISecureStore, SecureStore>();
        source.Services.AddSingleton<AppSettings>();
        source.Services.AddSingleton<IDeviceInfo, DeviceInfo>();
        source.Services.AddSingleton<ISerializationManager, JsonSerializationManager>();
        source.Services.AddSingleton<IHUD, HUD>();
        source.Services.AddSingleton<IHttpClientCache, HttpClientCache>();
        source.Services.AddSingleton<IMobileUrlRegistry, MobileUrlRegistry>();
        // This registration is separate from the concrete AppSettings registration above, so the
        // container creates its own AppSettings instance for this interface instead of reusing
        // that singleton.
        source.Services.AddSingleton<IBaseObtaViaUri, AppSettings>();
        source.Services.AddSingleton<IDeepLinkState, DeepLinkState>();
        
        // Transient registrations give every resolution, including every constructor that asks for
        // one, a new instance.
        source.Services.AddTransient<IAuthService, AuthService>();
        source.Services.AddTransient<IHttpClient, CustomHttpClient>();
        source.Services.AddTransient<IValidatorHandler, ValidatorHandler>();
        source.Services.AddTransient<IVisitFullWebsiteNavigator, VisitFullWebsiteNavigator>();
        source.Services.AddTransient<IPushNotificationTokenRefresher, PushNotificationTokenRefresher>();
        source.Services.AddTransient<TimeoutManager>();
        source.Services.AddTransient<MyMessagesService>();
        source.Services.AddTransient<RemoteAppsRetriever>();
        source.Services.AddTransient<VisitFullWebsiteDashboardButton>();
        source.Services.AddTransient<LogoutDashboardButton>();
        source.Services.AddTransient<ViewIdCardDashboardButton>();
        source.Services.AddTransient<AuthenticationQuery>();
        
        source.Services.AddSingleton<ICookieStore, CookieStore>();
        source.Services.AddSingleton<IPlatformDeviceInfo, PlatformDeviceInfo>();
        source.Services.AddSingleton<IPermissionInfo, PermissionInfo>();
        source.Services.AddSingleton<ISaveAndLoad, SaveAndLoad>();
        source.Services.AddSingleton<ICurrentThread, CurrentThread>();
        source.Services.AddSingleton<IHUDNative, HUDNative>();
        source.Services.AddTransient<PushNotificationHandler>();
        source.Services.AddTransient<PushNotificationCommandResolver>();
        // With two registrations, resolving a single IPushNotificationCommand yields the last one,
        // NoPushNotificationExists. Resolving an IEnumerable yields both, with NewMessageCommand
        // first.
        source.Services.AddTransient<IPushNotificationCommand, NewMessageCommand>();
        source.Services.AddTransient<IPushNotificationCommand, NoPushNotificationExists>();
        // Login tasks and remote apps are consumed as IEnumerable lists, and their order in each
        // list follows the order of these lines.
        source.Services.AddTransient<IAsyncLoginTask, SortOrder_0010_DownloadIdCard>();
        source.Services.AddTransient<IAsyncLoginTask, SortOrder_0030_UpdatePushNotificationToken>();
        source.Services.AddTransient<IRemoteApp, SortOrder0010_ContactUsApp>();
        source.Services.AddTransient<IRemoteApp, SortOrder0020_MyAccountApp>();
        source.Services.AddTransient<IRemoteApp, SortOrder0030_MyMessagesApp>();
        source.Services.AddTransient<IRemoteApp, SortOrder0040_MyBenefitsApp>();
        source.Services.AddTransient<IRemoteApp, SortOrder0050_MyClaimsApp>();
        source.Services.AddTransient<IRemoteApp, SortOrder0060_MyWorkHistoryApp>();
        source.Services.AddTransient<IRemoteApp, SortOrder0065_MyAccountBalancesApp>();
        source.Services.AddTransient<IRemoteApp, SortOrder0067_PriceTransparencyApp>();
        source.Services.AddTransient<IRemoteApp, SortOrder0070_MyRetirementApp>();
        // Open generic mapping: any Lazy<T> requested from the container is built as Lazier<T>.
        source.Services.AddTransient(typeof(Lazy<>), typeof(Lazier<>));
        
        // Pages, view models and the shell are transient, so each resolution creates a fresh page
        // or view model.
        source.Services.AddTransient<AboutUsPage>();
        source.Services.AddTransient<AboutUsViewModel>();
        source.Services.AddTransient<AppPermissions>();
        source.Services.AddTransient<Pages.MainPage.MainPage>();
        source.Services.AddTransient<Pages.MainPage.MainPageViewModel>();
        source.Services.AddTransient<SavedIdCardsPage>();
        source.Services.AddTransient<SavedIdCardsViewModel>();
        source.Services.AddTransient<WebViewPage>();
        source.Services.AddTransient<FlyoutAppShell>();

        // Registers a client under the name "IHttpClient". The factory applies the two
        // configurations below whenever it creates that client or its handler.
        source.Services
            .AddHttpClient(nameof(IHttpClient))
            .ConfigureHttpClient((provider, client) =>
            {
                var deviceInfo = provider.GetRequiredService<IDeviceInfo>();
                // Adds a default header whose name comes from deviceInfo.UserAgent and whose value
                // comes from GetHttpClientUserAgent. TryAddWithoutValidation skips header format
                // checks and returns false rather than throwing.
                client.DefaultRequestHeaders.TryAddWithoutValidation(deviceInfo.UserAgent, deviceInfo.GetHttpClientUserAgent());
            })
            .ConfigurePrimaryHttpMessageHandler(provider =>
            {
                // The handler follows redirect responses automatically instead of returning them
                // to the caller.
                var httpHandler = new HttpClientHandler
                {
                    AllowAutoRedirect = true,
                };

                // Each handler the factory builds takes its cookie container from the singleton
                // cookie store, so requests read and write cookies there.
                var cookieContainer = provider.GetRequiredService<ICookieStore>().GetContainer();
                httpHandler.CookieContainer = cookieContainer;
                return httpHandler;
            });

        return source;
    }
}
