/*
 * Every request that reaches the network goes through send. The public methods build the
 * HttpRequestMessage and give send a reader for a successful response. send adds the device
 * headers, applies a timeout linked to the caller's token and turns handled failures into an empty
 * Response, whose null ResponseDto is the only failure sign callers get. JSON answers are read as
 * JSend, while downloads write the body to a file.
 */
using Microsoft.Extensions.Logging;
using obtavia.mobile.Core.Alerts;
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.DeviceInfoRelated;
using obtavia.mobile.Core.Entities;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Core.SerializationRelated;
using obtavia.mobile.Core.Validation;
using obtavia.shared;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.ApiInputModels;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;

namespace obtavia.mobile.Core.HttpRelated;

/// <summary>
/// Calls the portal's API on the named client: addresses come from the URL registry, answers are JSend
/// bodies. A not-authenticated answer returns to the log-in page, validation errors go to the validator
/// handler and failures are alerted.
/// </summary>
public class CustomHttpClient : IHttpClient
{
    private const string FailureMessage = "The request failed. Please check your network connection and try again.";

    private readonly IHttpClientFactory httpClientFactory;
    private readonly IMobileUrlRegistry mobileUrlRegistry;
    private readonly IHttpClientCache httpClientCache;
    private readonly ISerializationManager serializationManager;
    private readonly IValidatorHandler validatorHandler;
    private readonly IAlerter alerter;
    private readonly IPageNavigator pageNavigator;
    private readonly IDeviceInfo deviceInfo;
    private readonly IDocumentStore documentStore;
    private readonly ILogger<CustomHttpClient> logger;

    public CustomHttpClient(IHttpClientFactory httpClientFactory, IMobileUrlRegistry mobileUrlRegistry, IHttpClientCache httpClientCache,
        ISerializationManager serializationManager, IValidatorHandler validatorHandler, IAlerter alerter, IPageNavigator pageNavigator,
        IDeviceInfo deviceInfo, IDocumentStore documentStore, ILogger<CustomHttpClient> logger)
    {
        this.httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));
        this.httpClientCache = httpClientCache ?? throw new ArgumentNullException(nameof(httpClientCache));
        this.serializationManager = serializationManager ?? throw new ArgumentNullException(nameof(serializationManager));
        this.validatorHandler = validatorHandler ?? throw new ArgumentNullException(nameof(validatorHandler));
        this.alerter = alerter ?? throw new ArgumentNullException(nameof(alerter));
        this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
        this.deviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));
        this.documentStore = documentStore ?? throw new ArgumentNullException(nameof(documentStore));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Serializes dto itself as the UTF-8 JSON body and uses a fixed 60-second timeout. Validation
    /// errors in the answer are applied to viewModelForValidation.
    /// </summary>
    public async Task<Response<TResponse>> Post<TResponse>(IHttpClientResonseAndRequest<TResponse> dto,
        bool shouldAlertOnErrors = true, bool shouldRedirectIfNotAuthenticated = true,
        object viewModelForValidation = null!,
        CancellationToken? token = null,
        params object[] inputModelsToEvictFromCache)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, mobileUrlRegistry.UriFor(dto, HttpRequestType.Post))
        {
            Content = new StringContent(serializationManager.Serialize(dto), System.Text.Encoding.UTF8, "application/json")
        };
        var response = await send(request, shouldAlertOnErrors, shouldRedirectIfNotAuthenticated, 60, token,
            httpResponse => readJSend<TResponse>(httpResponse, viewModelForValidation, shouldAlertOnErrors));
        // This runs once send has returned, whether the response is valid or empty, so cached
        // reads of the given input models are fetched fresh next time.
        httpClientCache.Remove(inputModelsToEvictFromCache);
        return response;
    }

    /// <summary>
    /// Sends no body, so the address the registry builds for dto is the whole request. Validation
    /// errors go to the handler with no view model.
    /// </summary>
    public Task<Response<TResponse>> Get<TResponse>(IHttpClientResonseAndRequest<TResponse> dto,
        bool shouldAlertOnErrors = true, bool shouldRedirectIfNotAuthenticated = true,
        CancellationToken? token = null)
        => send(new HttpRequestMessage(HttpMethod.Get, mobileUrlRegistry.UriFor(dto, HttpRequestType.Get)), shouldAlertOnErrors, shouldRedirectIfNotAuthenticated, 60, token,
            httpResponse => readJSend<TResponse>(httpResponse, null, shouldAlertOnErrors));

    /// <summary>
    /// Writes the body to fullPath instead of parsing it as JSend, so any validation errors from
    /// the server are not read here.
    /// </summary>
    public Task<Response<TResponse>> GetDownload<TResponse>(IHttpClientResonseAndRequest<TResponse> dto, string fullPath,
        bool shouldAlertOnErrors = true, bool shouldRedirectIfNotAuthenticated = true, int timeoutInSeconds = 60,
        CancellationToken? token = null)
        => send(new HttpRequestMessage(HttpMethod.Get, mobileUrlRegistry.UriFor(dto, HttpRequestType.Get)), shouldAlertOnErrors, shouldRedirectIfNotAuthenticated, timeoutInSeconds, token,
            async httpResponse =>
            {
                await writeFile(httpResponse, fullPath);
                // A new TResponse makes IsValid true once the file is written. TResponse needs a
                // public parameterless constructor.
                return new Response<TResponse> { ResponseDto = Activator.CreateInstance<TResponse>() };
            });

    /// <summary>
    /// A valid cached answer for an equal dto is returned without a request. Otherwise Get runs,
    /// and the cache keeps its result only if it is valid.
    /// </summary>
    public Task<Response<TResponse>> GetCached<TResponse>(IHttpClientResonseAndRequest<TResponse> dto,
        bool shouldAlertOnErrors = true, bool shouldRedirectIfNotAuthenticated = true,
        TimeSpan? cacheTimeout = null,
        CancellationToken? token = null)
        => httpClientCache.Execute(dto, () => Get(dto, shouldAlertOnErrors, shouldRedirectIfNotAuthenticated, token), cacheTimeout);

    public Task<Response<DownloadResponseDto>> DownloadToFolder(string uri, string downloadDirectory,
        bool shouldAlertOnErrors = true, bool shouldRedirectIfNotAuthenticated = true, int timeoutInSeconds = 60, CancellationToken? token = null)
        => send(new HttpRequestMessage(HttpMethod.Get, uri), shouldAlertOnErrors, shouldRedirectIfNotAuthenticated, timeoutInSeconds, token,
            async httpResponse =>
            {
                // Example: a Content-Disposition file name of "a.pdf" loses its quotes and gives
                // a.pdf. With no such header, a URI path ending in /files/a.pdf also gives a.pdf.
                var fileName = httpResponse.Content.Headers.ContentDisposition?.FileName?.Trim('"') ?? Path.GetFileName(new Uri(uri).AbsolutePath);
                var fullPath = Path.Combine(downloadDirectory, fileName);
                await writeFile(httpResponse, fullPath);
                return new Response<DownloadResponseDto> { ResponseDto = new DownloadResponseDto { Successful = true, FullPath = fullPath } };
            });

    private async Task<Response<T>> send<T>(HttpRequestMessage request, bool shouldAlertOnErrors, bool shouldRedirectIfNotAuthenticated,
        int timeoutInSeconds, CancellationToken? token, Func<HttpResponseMessage, Task<Response<T>>> read)
    {
        addHeaders(request);
        // Linked to the caller's token, so either that token or the timeout cancels the send. With
        // no token, only the timeout can.
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token ?? CancellationToken.None);
        timeout.CancelAfter(TimeSpan.FromSeconds(timeoutInSeconds));
        try
        {
            // The named client is resolved from the factory on each call. By default SendAsync
            // buffers the whole body before it returns, so the timeout also covers the download
            // and read works on content already received. The response is disposed when send
            // returns, after read has used it.
            using var httpResponse = await httpClientFactory.CreateClient(nameof(IHttpClient)).SendAsync(request, timeout.Token);

            // Checked before the status code, so this answer is handled on any status and never
            // raises an alert.
            if (httpResponse.Headers.Contains(Constants.IsNotAuthenticatedRedirectCustomHeader))
            {
                logger.LogInformation("Http / Not authenticated at {Url}", request.RequestUri);
                if (shouldRedirectIfNotAuthenticated)
                    await pageNavigator.UpdateMainPage(new MainPageInputModel());
                return new Response<T>();
            }

            // A non-success status throws HttpRequestException here, and the general catch logs it
            // and alerts.
            httpResponse.EnsureSuccessStatusCode();
            return await read(httpResponse);
        }
        catch (OperationCanceledException) when (token?.IsCancellationRequested == true)
        {
            // Cancellation by the caller's own token stays quiet, with no log and no alert. A
            // timeout while that token is still live falls through to the next catch.
            return new Response<T>();
        }
        catch (Exception exception) when (exception is HttpRequestException or OperationCanceledException or System.Text.Json.JsonException or IOException)
        {
            // Network errors, non-success statuses, timeouts, bad JSON and file errors are all
            // handled the same way. Any other exception type reaches the caller.
            logger.LogError(exception, "Http / {Method} {Url} failed", request.Method, request.RequestUri);
            if (shouldAlertOnErrors)
                await alerter.DisplayAlert("Request Failed", FailureMessage, "OK");
            return new Response<T>();
        }
    }

    /// <summary>
    /// Reads the whole body as JSend_v2&lt;T&gt;. Any validation error takes precedence over Data,
    /// and an answer with null Data still comes back invalid.
    /// </summary>
    private async Task<Response<T>> readJSend<T>(HttpResponseMessage httpResponse, object? viewModelForValidation, bool shouldAlertOnErrors)
    {
        var jsend = serializationManager.Deserialize<JSend_v2<T>>(await httpResponse.Content.ReadAsStringAsync());
        if (jsend.ValidationErrors?.Any() == true)
        {
            // The view model is the one passed to Post, or null for Get.
            await validatorHandler.UpdateViewModel(viewModelForValidation, jsend.ValidationErrors, shouldAlertOnErrors);
            return new Response<T>();
        }

        return new Response<T> { ResponseDto = jsend.Data };
    }

    /// <summary>
    /// Creates the target folder, then streams the body into a new file, replacing any file already
    /// at fullPath.
    /// </summary>
    private static async Task writeFile(HttpResponseMessage httpResponse, string fullPath)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath)!);
        await using var file = File.Create(fullPath);
        await httpResponse.Content.CopyToAsync(file);
    }

    private void addHeaders(HttpRequestMessage request)
    {
        Guid deviceId = Guid.Empty;
        // The id is read inside a unit of work, which on leaving also writes any changed documents
        // to disk.
        documentStore.UnitOfWork(session => deviceId = session.Get<UserAccount>().Id);

        request.Headers.TryAddWithoutValidation(Constants.RequestTypeName, Constants.RequestTypeHttpClient);
        request.Headers.TryAddWithoutValidation(Constants.MobileAppVersionKeyName, deviceInfo.GetAppVersion());
        request.Headers.TryAddWithoutValidation(Constants.DeviceIdName, deviceId.ToString());
    }
}
