/*
 * Builds the app's flyout menu. The dashboard entry is added at construction. On the first
 * appearance the shell appends the ID card entry when allowed, then one entry per authorized
 * remote app, then a logout menu item. Each entry's route comes from getRoute, and its page is
 * built by the page navigator through the entry's data template. ChangeCurrentItem waits on a
 * completion source that OnAppearing completes once those entries exist, so a navigation request
 * that arrives early still finds its route.
 */
using Microsoft.Extensions.Logging;
using obtavia.mobile.Core.AppAccessRelated;
using obtavia.mobile.Core.AppAccessRelated.DashboardButtons;
using obtavia.mobile.Core.AsyncRelated.AsyncCommand;
using obtavia.mobile.Core.ExtensionMethods;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Pages;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.WebAppInputModels;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;


namespace obtavia.mobile.Shells;

public partial class FlyoutAppShell : Shell
{
    private readonly IVisitFullWebsiteNavigator visitFullWebsiteNavigator;
    private readonly IPageNavigator pageNavigator;
    private readonly RemoteAppsRetriever remoteAppsRetriever;
    private readonly LogoutDashboardButton logoutDashboardButton;
    private readonly ViewIdCardDashboardButton viewIdCardDashboardButton;
    private readonly ILogger<FlyoutAppShell> logger;
    private readonly IMobileUrlRegistry mobileUrlRegistry;
    /// <summary>
    /// Guards OnAppearing so the dynamic entries are appended only once, even when the shell
    /// appears again.
    /// </summary>
    private bool hasAlreadyAppeared;
    private readonly TaskCompletionSource onAppearingTaskCompletion;

    public FlyoutAppShell(
        IVisitFullWebsiteNavigator visitFullWebsiteNavigator,
        IPageNavigator pageNavigator,
        RemoteAppsRetriever remoteAppsRetriever,
        LogoutDashboardButton logoutDashboardButton,
        ViewIdCardDashboardButton viewIdCardDashboardButton,
        ILogger<FlyoutAppShell> logger,
        IMobileUrlRegistry mobileUrlRegistry)
    {
        this.visitFullWebsiteNavigator = visitFullWebsiteNavigator ?? throw new ArgumentNullException(nameof(visitFullWebsiteNavigator));
        this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
        this.remoteAppsRetriever = remoteAppsRetriever ?? throw new ArgumentNullException(nameof(remoteAppsRetriever));
        this.logoutDashboardButton = logoutDashboardButton ?? throw new ArgumentNullException(nameof(logoutDashboardButton));
        this.viewIdCardDashboardButton = viewIdCardDashboardButton ?? throw new ArgumentNullException(nameof(viewIdCardDashboardButton));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));

        // Wraps tappedLogout; the same command is later attached to the logout menu item added in
        // OnAppearing.
        TappedLogoutCommand = new AsyncCommand(tappedLogout);

        onAppearingTaskCompletion = new TaskCompletionSource();

        InitializeComponent();

        // The dashboard's route becomes the bracketed first path segment of its URI, so a later
        // ChangeCurrentItem with a web model whose path has the same first segment selects this
        // entry.
        var myDashboardPage = new WebViewPageInputModel
        {
            WebUri = this.mobileUrlRegistry.UriFor(new MyDashboardInputModel()),
            RefreshWebPageOnAppearing = true,
        };

        Items.Add(new ShellContent
        {
            Title = "My Dashboard",
            Icon = new FontImageSource
            {
                Glyph = "\uF009",
                FontFamily = "fas",
                Color = Colors.DarkGray,
            },
            Route = getRoute(myDashboardPage),
            ContentTemplate = new DataTemplate(() => pageNavigator.GetPage(myDashboardPage)),
        });
    }

    private async void OnVisitFullWebsiteTapped(object? sender, EventArgs args)
        => await visitFullWebsiteNavigator.NavigateToWebsiteHome();

    protected override async void OnAppearing()
    {
        // The flag is set before the first await, so a second appearance during the awaits below
        // cannot add the entries twice.
        if (hasAlreadyAppeared)
            return;
        hasAlreadyAppeared = true;

        if (await viewIdCardDashboardButton.ShouldShowIdCardButton())
        {
            var pageInputModel = new SavedIdCardsPageInputModel();
            Items.Add(new ShellContent
            {
                Title = viewIdCardDashboardButton.Title,
                Icon = viewIdCardDashboardButton.IconSource,
                Route = getRoute(pageInputModel),
                ContentTemplate = new DataTemplate(() => pageNavigator.GetPage(pageInputModel)),
            });
        }

        // Remote app entries are added only when the fetch result is valid; otherwise the menu
        // goes straight to the logout item.
        var fetchAppLinkResult = await remoteAppsRetriever.FetchAuthorizedRemoteApps();
        if (fetchAppLinkResult.IsValid)
        {
            foreach (var remoteApp in fetchAppLinkResult.AuthorizedRemoteApps)
            {
                // The route is computed from the app's own input model, so ChangeCurrentItem
                // called with an equivalent model lands on this entry.
                var pageInputModel = remoteApp.GetPageInputModel();
                var route = getRoute(pageInputModel);
                Items.Add(new ShellContent
                {
                    Title = remoteApp.Title,
                    Icon = remoteApp.IconSource,
                    Route = route,
                    ContentTemplate = new DataTemplate(() => pageNavigator.GetPage(pageInputModel)),
                });
            }
        }

        // Added last so logout sits after any ID card and remote app entries.
        Items.Add(new MenuItem
        {
            Text = logoutDashboardButton.Title,
            IconImageSource = logoutDashboardButton.IconSource,
            Command = TappedLogoutCommand,
        });

        // Reached once because of the flag above; a second SetResult on the same source would
        // throw.
        onAppearingTaskCompletion.SetResult();
    }

    public AsyncCommand TappedLogoutCommand { get; set; }

    private async Task tappedLogout()
        => await logoutDashboardButton.OnTapAction();


    /// <summary>
    /// Waits for the first OnAppearing to finish, so routes of the dynamically added entries exist.
    /// It then switches to the entry that matches the model's route, and leaves the current item
    /// unchanged when no match is returned.
    /// </summary>
    public async Task ChangeCurrentItem(object detailInputModel)
    {
        if (!onAppearingTaskCompletion.Task.IsCompleted)
            await onAppearingTaskCompletion.Task;

        var route = getRoute(detailInputModel);
        var itemToBecomeCurrent = CurrentItem.GetChangeItem(Items, route, logger);
        if (itemToBecomeCurrent is not null)
            CurrentItem = itemToBecomeCurrent;
    }

    /// <summary>
    /// Web view models map to their URI's first path segment with spaces turned into underscores;
    /// for example, "/My Apps/home" gives "[My_Apps]" and the root path "/" gives "[]". Any other
    /// model maps to its type name, for example "[SavedIdCardsPageInputModel]".
    /// </summary>
    private string getRoute(object inputModel)
    {
        string routeName = inputModel switch
        {
            WebViewPageInputModel webViewPageInputModel => webViewPageInputModel.WebUri.AbsolutePath
                .Replace(" ", "_")
                .Split("/", StringSplitOptions.RemoveEmptyEntries)
                .FirstOrDefault() ?? "",
            _ => inputModel.GetType().Name,
        };

        return $"[{routeName}]";
    }
}
