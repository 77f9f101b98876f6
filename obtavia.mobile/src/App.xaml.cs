/*
 * Application root that wraps a page from the navigator in an AppShell, makes sure a user account
 * is saved when the app starts, and reports sleep and resume to the TimeoutManager. Each lifecycle
 * step runs inside a document-store unit of work, so its session work is grouped together.
 */
using Microsoft.Extensions.Logging;
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.Entities;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Core.TimeoutRelated;
using obtavia.mobile.Shells;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;

namespace obtavia.mobile;

public partial class App : Application
{
    readonly IDocumentStore documentStore;
    readonly TimeoutManager timeoutManager;

    public App(IPageNavigator pageNavigator, IDocumentStore documentStore, TimeoutManager timeoutManager, ILogger<App> logger)
    {
        this.documentStore = documentStore ?? throw new ArgumentNullException(nameof(documentStore));
        this.timeoutManager = timeoutManager ?? throw new ArgumentNullException(nameof(timeoutManager));

        InitializeComponent();

        logger.LogInformation("App Started");

        // The navigator builds the first page from an empty MainPageInputModel, and the AppShell
        // hosts that page as its content.
        MainPage = new AppShell(pageNavigator.GetPage(new MainPageInputModel()));
    }

    public string? PushNotificationCommand { get; set; }

    protected override void OnStart()
    {
        base.OnStart();

        documentStore.UnitOfWork(session =>
        {
            var userAccount = session.Get<UserAccount>();
            // An account is saved only when it reports itself transient; otherwise the session is
            // left as it is.
            if (userAccount.IsTransient())
            {
                session.Save(userAccount);
            }
        });
    }

    protected override async void OnSleep()
    {
        await documentStore.UnitOfWorkAsync(_ =>
        {
           timeoutManager.AppSleep();

           return Task.CompletedTask;
        });
    }

    protected override async void OnResume()
    {
        base.OnResume();

        await documentStore.UnitOfWorkAsync(async _ =>
         {
             // This pairs with AppSleep in OnSleep, and here the timeout manager's work is awaited
             // inside the unit of work.
             await timeoutManager.AppResume();
         });
    }
}
