/*
 * Tests the app's own classes directly, without a device. The test class implements the base
 * address, alerter, navigator, device info and HttpClient factory interfaces itself, so every
 * alert, main-page change and outgoing request lands in a list that the asserts read. The respond
 * field decides how each request is answered and is swapped partway through a test. Every instance
 * works in its own temporary folder, deleted on Dispose.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using obtavia.mobile;
using obtavia.mobile.Core.Alerts;
using obtavia.mobile.Core.Configuration;
using obtavia.mobile.Core.DataStoreRelated;
using IDeviceInfo = obtavia.mobile.Core.DeviceInfoRelated.IDeviceInfo;
using obtavia.mobile.Core.Entities;
using obtavia.mobile.Core.HttpRelated;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Core.PushNotifications;
using obtavia.mobile.Core.PushNotifications.Commands;
using obtavia.mobile.Core.SerializationRelated;
using obtavia.mobile.Core.Validation;
using obtavia.mobile.Pages.AboutUs;
using obtavia.mobile.Pages.MainPage;
using obtavia.mobile.Pages.SaveIdCards;
using obtavia.mobile.Pages.WebView;
using obtavia.shared;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.ApiInputModels;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;
using obtavia.shared.MobileAppRelated.WebAppInputModels;
using obtavia.shared.Settings;
using StandIn;

namespace obtavia.tests;

/// <summary>The rules the jobs rest on, through the app's own classes.</summary>
public sealed class RuleTests : IDisposable, IBaseObtaViaUri, IAlerter, IPageNavigator, IDeviceInfo, IHttpClientFactory
{
    /// <summary>
    /// Serves as the document store's folder and as the app's data directory.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory("obtavia-rules").FullName;
    readonly List<string> alerts = new();
    readonly List<object> mainPages = new();
    readonly List<HttpRequestMessage> requests = new();
    /// <summary>
    /// By default every request gets an empty 200 answer.
    /// </summary>
    Func<HttpRequestMessage, HttpResponseMessage> respond = _ => new HttpResponseMessage(HttpStatusCode.OK);

    public Uri BaseObtaViaUriValue { get; } = new("http://127.0.0.1:5080/");

    [Fact]
    public void The_document_store_keeps_one_instance_per_type_and_saves_it_across_units_of_work_and_starts()
    {
        var store = new DocumentStore(new JsonSerializationManager(), folder);
        UserAccount account = null!;
        store.UnitOfWork(session =>
        {
            account = session.Get<UserAccount>();
            // A new account is transient until saved, and within one unit of work Get returns the
            // same instance.
            Assert.True(account.IsTransient());
            session.Save(account);
            Assert.Same(account, session.Get<UserAccount>());
        });
        Assert.False(account.IsTransient());
        // Later units of work on the same store return the very same object.
        store.UnitOfWork(session => Assert.Same(account, session.Get<UserAccount>()));
        // A change made inside a unit of work without Save is still written, as the fresh store
        // below reads it back.
        store.UnitOfWork(_ => account.PushNotificationNewToken = "changed later");

        // A second store on the same folder has to load from disk, as on a new app start.
        new DocumentStore(new JsonSerializationManager(), folder).UnitOfWork(session =>
        {
            var loaded = session.Get<UserAccount>();
            Assert.Equal(account.Id, loaded.Id);
            Assert.Equal("changed later", loaded.PushNotificationNewToken);
        });
    }

    [Fact]
    public async Task The_http_client_sends_the_app_headers_and_handles_not_authenticated_validation_errors_failures_and_the_cache()
    {
        var serializer = new JsonSerializationManager();
        var store = new DocumentStore(serializer, folder);
        var accountId = Guid.Empty;
        // Saving first gives the account its id, which the second unit of work reads for the
        // device id header.
        store.UnitOfWork(session => session.Save(session.Get<UserAccount>()));
        store.UnitOfWork(session => accountId = session.Get<UserAccount>().Id);
        // This test object is passed for each of the interfaces it implements, so requests, alerts
        // and page changes all come back here.
        var client = new CustomHttpClient(this, new MobileUrlRegistry(this), new HttpClientCache(serializer), serializer, new ValidatorHandler(this),
            this, this, this, store, NullLogger<CustomHttpClient>.Instance);

        respond = _ => json("{\"data\":{\"oldestAndroidMobileVersionSupported\":\"1.2.0\"}}");
        Assert.Equal("1.2.0", (await client.GetCached(new MobileAppVersionSupported())).ResponseDto!.OldestAndroidMobileVersionSupported);
        var sent = requests.Single();
        Assert.Equal("http://127.0.0.1:5080/api/mobile-app-version-supported_v2", sent.RequestUri!.ToString());
        Assert.Equal(Constants.RequestTypeHttpClient, sent.Headers.GetValues(Constants.RequestTypeName).Single());
        // The version header comes from GetAppVersion below, and the device id header is the
        // account id.
        Assert.Equal("1.0.0", sent.Headers.GetValues(Constants.MobileAppVersionKeyName).Single());
        Assert.Equal(accountId.ToString(), sent.Headers.GetValues(Constants.DeviceIdName).Single());
        await client.GetCached(new MobileAppVersionSupported());
        // The second GetCached is served from the cache, so no request is sent.
        Assert.Single(requests);
        await client.Post(new Logout(), inputModelsToEvictFromCache: new MobileAppVersionSupported());
        await client.GetCached(new MobileAppVersionSupported());
        // Posting Logout with the version model to evict removes its cache entry, so the next
        // GetCached sends again: GET, POST, GET.
        Assert.Equal(new[] { "GET", "POST", "GET" }, requests.Select(r => r.Method.Method));

        // A 401 carrying the custom header is what marks the session as not authenticated.
        respond = _ => new HttpResponseMessage(HttpStatusCode.Unauthorized) { Headers = { { Constants.IsNotAuthenticatedRedirectCustomHeader, "true" } } };
        Assert.False((await client.Get(new AppAccess_v9(), shouldRedirectIfNotAuthenticated: false)).IsValid());
        // With redirect turned off, nothing changes the main page.
        Assert.Empty(mainPages);
        Assert.False((await client.Get(new AppAccess_v9())).IsValid());
        // By default the same answer sends the app to the log in page model.
        Assert.IsType<MainPageInputModel>(Assert.Single(mainPages));

        respond = _ => json("{\"validationErrors\":[{\"field\":\"Token\",\"message\":\"Your sign-in has expired.\"}]}");
        Assert.False((await client.Get(new SignIn_v6 { Token = "old" })).IsValid());
        // Validation errors from the body are shown as one alert titled Validation with the
        // field's message.
        Assert.Equal("Validation: Your sign-in has expired.", Assert.Single(alerts));

        respond = _ => new HttpResponseMessage(HttpStatusCode.InternalServerError);
        Assert.False((await client.Get(new AppAccess_v9(), shouldAlertOnErrors: false)).IsValid());
        // A 500 with alerts turned off adds no alert; by default it adds one starting "Request
        // Failed: ".
        Assert.Single(alerts);
        Assert.False((await client.Get(new AppAccess_v9())).IsValid());
        Assert.StartsWith("Request Failed: ", alerts.Last());
    }

    [Fact]
    public async Task Push_commands_resolve_by_name_to_the_page_they_open()
    {
        var resolver = new PushNotificationCommandResolver(new IPushNotificationCommand[] { new NewMessageCommand(), new NoPushNotificationExists() });
        // Command names match regardless of letter case.
        Assert.IsType<MyMessagesHomeInputModel>(await resolver.GetCommand("NEWMESSAGECOMMAND")!.GetCurrentMainPageInputModel());
        // A null name resolves to the command that opens the dashboard, while an unknown name
        // gives null.
        Assert.IsType<MyDashboardInputModel>(await resolver.GetCommand(null)!.GetCurrentMainPageInputModel());
        Assert.Null(resolver.GetCommand("unknownCommand"));
    }

    [Fact]
    public void Pages_are_found_by_their_input_model_and_get_it_and_their_view_model()
    {
        // The base address and data folder must be set before the app container is built, because
        // its registrations read them.
        Environment.SetEnvironmentVariable("OBTAVIA_BASE_URI", BaseObtaViaUriValue.ToString());
        DeviceHost.DataDirectory = folder;
        AndroidPlatform.Install(typeof(MauiProgram).Assembly);
        var navigator = MauiProgram.CreateMauiApp(builder => builder.RegisterAndroidServices()).Services.GetRequiredService<IPageNavigator>();

        var main = Assert.IsType<MainPage>(navigator.GetPage(new MainPageInputModel { PushNotificationCommand = Constants.NewMessageCommand }));
        // The page's binding context is the injected view model, and the input model reaches that
        // view model unchanged.
        Assert.Same(main.BindingContext, main.ViewModelInjected);
        Assert.Equal(Constants.NewMessageCommand, main.ViewModelInjected.InputModelInjected.PushNotificationCommand);
        Assert.IsType<SavedIdCardsViewModel>(Assert.IsType<SavedIdCardsPage>(navigator.GetPage(new SavedIdCardsPageInputModel())).BindingContext);
        Assert.IsType<AboutUsViewModel>(Assert.IsType<AboutUsPage>(navigator.GetPage(new AboutUsPage.InputModel())).BindingContext);
        var claims = Assert.IsType<WebViewPage>(navigator.GetPage(new MyClaimsHomeInputModel()));
        // An area input model becomes a web view page aimed at that area's mobile address.
        Assert.Equal("http://127.0.0.1:5080/my-claims/mobile", claims.InputModelInjected!.WebUri.ToString());
    }

    static HttpResponseMessage json(string body) => new(HttpStatusCode.OK) { Content = new StringContent(body) };

    /// <summary>
    /// Every client sends through Handler, so each request is recorded and answered by respond.
    /// </summary>
    public HttpClient CreateClient(string name) => new(new Handler(this));

    sealed class Handler(RuleTests test) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Requests are recorded before answering, so failing answers are counted too.
            test.requests.Add(request);
            return Task.FromResult(test.respond(request));
        }
    }

    public Task DisplayAlert(string title, string message, string cancel)
    {
        // Only the one-button alert is recorded, as "title: message".
        alerts.Add($"{title}: {message}");
        return Task.CompletedTask;
    }

    /// <summary>
    /// The confirm form throws, so a test that reaches it fails.
    /// </summary>
    public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => throw new NotSupportedException();

    public Task UpdateMainPage(object inputModel)
    {
        // Only main-page changes are recorded; the other navigation members throw.
        mainPages.Add(inputModel);
        return Task.CompletedTask;
    }

    public Task UpdateMainPageFlyout(object detailInputModel) => throw new NotSupportedException();
    public Page GetPage(object inputModel) => throw new NotSupportedException();
    public Task PushAsync(object inputModel) => throw new NotSupportedException();

    public string UserAgent => "User-Agent";
    public string GetHttpClientUserAgent() => "tests";
    public string GetWebUserAgent() => "tests";
    /// <summary>
    /// The fixed version is the value the version header check expects.
    /// </summary>
    public string GetAppVersion() => "1.0.0";

    /// <summary>
    /// Deletes the temporary folder together with the store's files.
    /// </summary>
    public void Dispose() => Directory.Delete(folder, true);
}
