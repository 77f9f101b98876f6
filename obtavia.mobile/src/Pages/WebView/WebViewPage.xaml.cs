/*
 * Hosts a web view that shows site pages inside the app and decides, for each navigation the page
 * starts, whether it loads in place or goes elsewhere. Webview_Navigating resolves each URL
 * through the URL registry and then does one of several things: lets it load, opens a native page,
 * hands it to the full-website navigator or the system browser, downloads a file, or passes a
 * custom-scheme auth token to the auth service. Webview_Navigated hides the loading HUD, reports
 * failures and shows or hides a toolbar Back item. InputModelInjected must be set before the page
 * appears, because the handlers dereference it without checks.
 */
using Microsoft.Extensions.Logging;
using obtavia.mobile.Core.Alerts;
using obtavia.mobile.Core.Cookies;
using obtavia.mobile.Core.Effects;
using obtavia.mobile.Core.FileIO;
using obtavia.mobile.Core.HttpRelated;
using obtavia.mobile.Core.IOC;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Core.Security;
using obtavia.mobile.Core.Settings;
using obtavia.shared;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;
using obtavia.shared.MobileAppRelated.WebAppInputModels;
using System.Net;
using System.Web;

namespace obtavia.mobile.Pages.WebView;

public partial class WebViewPage : ContentPage, IUseInputModel<WebViewPageInputModel>, INavigationPage
{
    private readonly IPageNavigator pageNavigator;
    private readonly ILogger<WebViewPage> logger;
    private readonly IHUD hud;
    private readonly IMobileUrlRegistry registry;
    private readonly IVisitFullWebsiteNavigator visitFullWebsiteNavigator;
    private readonly IAuthService authService;
    private readonly AppSettings appSettings;
    private readonly IFileLauncher fileLauncher;
    private readonly IHttpClient httpClient;
    /// <summary>
    /// Holds the deep-link state; it supplies the biometrics flag and the push-notification command
    /// string used at sign-in.
    /// </summary>
    private readonly IDeepLinkState loginExtras;
    private readonly IMobileUrlRegistry mobileUrlRegistry;

    /// <summary>
    /// Set when the user cancels the HUD mid-load, so the stopped page is reloaded the next time
    /// this page appears.
    /// </summary>
    private bool needsToReloadOnAppearing;
    /// <summary>
    /// The last navigation allowed past the repeat check in Webview_Navigating, with its timestamp.
    /// </summary>
    private NavigationWithTime lastNavigationWithTime;

    public WebViewPage(IPageNavigator pageNavigator, ILogger<WebViewPage> logger, IHUD hud, IMobileUrlRegistry registry,
        IVisitFullWebsiteNavigator visitFullWebsiteNavigator, ICookieStore cookieStore, IAuthService authService, 
        AppSettings appSettings, IFileLauncher fileLauncher, IHttpClient httpClient, IDeepLinkState deepLinkState,
        IMobileUrlRegistry mobileUrlRegistry)
    {
        if (cookieStore is null)
            throw new ArgumentNullException(nameof(cookieStore));

        this.pageNavigator           = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
        this.logger                  = logger ?? throw new ArgumentNullException(nameof(logger));
        this.hud                     = hud ?? throw new ArgumentNullException(nameof(hud));
        this.registry                = registry ?? throw new ArgumentNullException(nameof(registry));
        this.visitFullWebsiteNavigator = visitFullWebsiteNavigator ?? throw new ArgumentNullException(nameof(visitFullWebsiteNavigator));
        this.authService = authService ?? throw new ArgumentNullException(nameof(authService));
        this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
        this.fileLauncher = fileLauncher ?? throw new ArgumentNullException(nameof(fileLauncher));
        this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        this.loginExtras             = deepLinkState ?? throw new ArgumentNullException(nameof(deepLinkState));
        this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));

        InitializeComponent();

        // The web view shares the store's cookie container, so cookies added to webview.Cookies
        // later land in that same container.
        webview.Cookies = cookieStore.GetContainer();
        // Cancelling the HUD stops the page load through script, and the half-loaded page is
        // marked for a reload.
        this.hud.RegisterOnCancel(() =>
        {
            webview.Eval("window.stop();");
            needsToReloadOnAppearing = true;
        });
    }

    public WebViewPageInputModel? InputModelInjected { get; set; }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The flag is cleared after one reload, so later appearances do not reload again.
        if (needsToReloadOnAppearing)
        {
            webview.Reload();
            needsToReloadOnAppearing = false;
        }
        
        if (InputModelInjected!.IsLoginView)
        {
            // The biometrics flag is sent to the site as a cookie holding the bool's text, set
            // before the first load so the login request carries it.
            webview.Cookies.Add(appSettings.BaseObtaViaUriValue, new Cookie(Constants.IsLTTName, loginExtras.ShouldUseBiometrics.ToString()));
        }

        // The source is assigned only on the first appearance or when the input model asks for a
        // refresh, so returning to the page otherwise keeps its current page and history.
        if (webview.Source is null || InputModelInjected!.RefreshWebPageOnAppearing)
            webview.Source = InputModelInjected!.WebUri;
    }

    /// <summary>
    /// Web history comes first, then the login view returns to the main page, and any other view
    /// opens the dashboard. Every path returns true, so the system back action is always consumed
    /// here.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        if (webview.CanGoBack)
        {
            webview.GoBack();
            return true;
        }

        if (InputModelInjected!.IsLoginView)
        {
            pageNavigator.UpdateMainPage(new MainPageInputModel());
            return true;
        }

        logger.LogInformation("Web View / Back button clicked");
        pageNavigator.UpdateMainPageFlyout(new WebViewPageInputModel(){ WebUri = mobileUrlRegistry.UriFor(new MyDashboardInputModel(), HttpRequestType.Get)});

        return true;
    }

    private async void Webview_Navigating(object? sender, WebNavigatingEventArgs e)
    {
        Uri uri = new Uri(e.Url);

        // The same URL requested again within 5 seconds is dropped. Example: a navigation to X is
        // allowed at 0 s, a repeat at 3 s is cancelled without resetting the timestamp, and a
        // repeat at 6 s is allowed.
        if (lastNavigationWithTime != null && lastNavigationWithTime.IsWithinTime(TimeSpan.FromSeconds(5)) 
                                           &&  e.Url == lastNavigationWithTime.Url)
        {
            e.Cancel = true; // Can cause unexpected issues but hopefully will help with loop of oem-post-back.aspx
            return;
        }

        lastNavigationWithTime = new(e.Url);

        // A navigation to the web view's own source URL is the page being loaded as assigned, so
        // it skips routing and only shows the loading HUD.
        if (sender is Microsoft.Maui.Controls.WebView {Source: UrlWebViewSource urlWebViewSource } && urlWebViewSource.Url == e.Url)
        {
            hud.ShowLoading("Please wait", 10);
            return;
        }


        var queryStringParams = HttpUtility.ParseQueryString(uri.Query);

        // A custom-scheme URL carrying the auth token is a sign-in hand-off from the page. It
        // never loads; the token goes to the auth service, and only from the login view, which
        // keeps to the portal's own pages.
        if (uri.Scheme == Constants.DORVODORMobileScheme && queryStringParams.AllKeys.Contains(Constants.DORVODORMobileAuthTokenName))
        {
            e.Cancel = true;
            if (!InputModelInjected!.IsLoginView)
                return;
            string? token = queryStringParams[Constants.DORVODORMobileAuthTokenName];
            
            // The UI context is kept so that hud.Hide afterwards runs on the UI thread.
            await authService.LoginWithToken(token!, loginExtras.ShouldUseBiometrics, loginExtras.PushNotificationCommandString)
                .ConfigureAwait(true); 

            hud.Hide();
            return;
        }

        var resolveResult = registry.GetInputModel(uri);

        switch (resolveResult.EndpointType)
        {
            case EndpointType.ApiEndpoint:
            case EndpointType.UnknownInternalUrl:
                // Any internal URL whose path contains "download" (case-sensitive) is fetched to
                // the download folder instead of loading. The file is opened only on a successful
                // response, and the HUD is hidden either way.
                if(uri.AbsolutePath.Contains("download"))
                {
                    e.Cancel = true;
                    hud.ShowLoading("Please wait", 10);
                    var downloadResult = await httpClient.DownloadToFolder(uri.AbsoluteUri, appSettings.DownloadFolder, true,
                        true, 60).ConfigureAwait(true);
                    if(downloadResult.ResponseDto is {Successful: true})
                        await fileLauncher.LaunchAsync(new FileInfo(downloadResult.ResponseDto.FullPath)).ConfigureAwait(true);
                    hud.Hide();
                }else              
                    if(!InputModelInjected!.IsLoginView)
                    {
                        e.Cancel = true;
                        await visitFullWebsiteNavigator.NavigateTo(uri).ConfigureAwait(true);
                    }                        
                break;
            case EndpointType.NativePage:
                e.Cancel = true;
                // The exact type is compared, so only MainPageInputModel itself replaces the main
                // page and any other model opens in the flyout.
                if (resolveResult.InputModel!.GetType() == typeof(MainPageInputModel))
                    await pageNavigator.UpdateMainPage(resolveResult.InputModel).ConfigureAwait(true);
                else
                    await pageNavigator.UpdateMainPageFlyout(resolveResult.InputModel).ConfigureAwait(true);
                break;
            case EndpointType.WebApp:
                // A web-app URL loads in place only when it matches its own registry URI, the
                // current page is not the site root and the URL sits under the current page's URI.
                // Otherwise it opens as a new flyout page.
                if (((WebViewPageInputModel)resolveResult.InputModel!).WebUri == uri && InputModelInjected!.WebUri!.PathAndQuery != "/"
                    && InputModelInjected.WebUri.IsBaseOf(uri))
                    break;

                e.Cancel = true;
                await pageNavigator.UpdateMainPageFlyout(resolveResult.InputModel).ConfigureAwait(true);
                break;
            case EndpointType.ExternalUrl:
                // From the price transparency page, new-page navigations to external sites stay in
                // the web view. Every other external URL opens in the system browser, and the
                // early return skips the loading HUD.
                if (InputModelInjected!.WebUri!.AbsoluteUri.StartsWith(registry.UriFor(new PriceTransparencyInputModel(), HttpRequestType.Get).AbsoluteUri)
                    && e.NavigationEvent == WebNavigationEvent.NewPage)
                    break;
                
                e.Cancel = true;
                
                await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                return;
            case EndpointType.KnownInternalUrl:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        // The HUD is shown only for navigations the web view will actually perform;
        // Webview_Navigated hides it.
        if(!e.Cancel)
            hud.ShowLoading("Please wait", 10);
    }

    private async void Webview_Navigated(object? sender, WebNavigatedEventArgs e)
    {
        var uri = new Uri(e.Url);
        
        // Custom-scheme navigations return before the HUD is hidden or the toolbar is updated;
        // Webview_Navigating already hid the HUD after the token login.
        if (uri.Scheme == Constants.DORVODORMobileScheme)
        {
            if (!InputModelInjected!.IsLoginView)
                throw new Exception("I did not ever expect this to happen except in a login view");
            return;
        }

        hud.Hide();   

        switch (e.Result)
        {
            // Failures and timeouts get an alert and leave the toolbar as it was; any other result
            // updates the Back button for the loaded URL.
            case WebNavigationResult.Failure:
            case WebNavigationResult.Timeout:
                await showMessage(e);
                break;
            default:
                toggleToolbarButtons(e.Url);
                break;
        }
    }

    private async Task showMessage(WebNavigatedEventArgs webNavigatedEventArgs)
    {

        // A failure during a back navigation, or one whose event is the enum's default value, is
        // not reported; timeouts are always reported.
        if (webNavigatedEventArgs.NavigationEvent.Equals(default(WebNavigationEvent)) || webNavigatedEventArgs.NavigationEvent.Equals(WebNavigationEvent.Back))
        {
            if(webNavigatedEventArgs.Result.Equals(WebNavigationResult.Failure))
                return;
        }

        // In debug mode the alert shows the failing URL instead of the generic network message.
        var message = AppSettings.InDebugMode ? $"Url: {webNavigatedEventArgs.Url} \r\n Error" : "The request failed. Please check your network connection and try again.";
        await Application.Current!.MainPage!.DisplayAlert("Request Failed", message, "OK");
    }

    /// <summary>
    /// Searches the query string for the marker without regard to case; a null URI yields false.
    /// </summary>
    protected bool shouldShowBackButton(Uri uri)
    {
        if(uri != null)
            return uri.Query.IndexOf("ShouldShowMobileBackButton=true", StringComparison.OrdinalIgnoreCase) > -1;

        return false;
    }


    void onToolbarBackPressed()
    {
        webview.GoBack();
    }

    /// <summary>
    /// Looking the item up by its "Back" text keeps at most one such item, added when the loaded
    /// URL asks for it and removed when it does not.
    /// </summary>
    void toggleToolbarButtons(string url)
    {
        var backButton = ToolbarItems.FirstOrDefault(x => x.Text == "Back");
        if (shouldShowBackButton(new Uri(url)))
        {
            if (backButton is null)
                ToolbarItems.Add(new ToolbarItem { Text = "Back", Command = new Command(onToolbarBackPressed) });
        }
        else if (backButton is not null)
        {
            ToolbarItems.Remove(backButton);
        }
    }
}
