/*
 * Declares the app's HTTP operations: each one takes a request DTO typed by its response and
 * returns a Response of that type. Every method can alert on errors and redirect when the user is
 * not authenticated (both true by default), and can take an optional cancellation token.
 */
namespace obtavia.mobile.Core.HttpRelated;

using obtavia.shared.MobileAppRelated.ApiInputModels;

public interface IHttpClient
{
    /// <summary>
    /// Post is the only method that takes a view model for validation and input models to evict
    /// from the cache.
    /// </summary>
    public Task<Response<TResponse>> Post<TResponse>(IHttpClientResonseAndRequest<TResponse> dto,
        bool shouldAlertOnErrors = true, bool shouldRedirectIfNotAuthenticated = true,
        object viewModelForValidation = null,
        CancellationToken? token = null,
        params object[] inputModelsToEvictFromCache);

    public Task<Response<TResponse>> Get<TResponse>(IHttpClientResonseAndRequest<TResponse> dto,
        bool shouldAlertOnErrors = true, bool shouldRedirectIfNotAuthenticated = true,
        CancellationToken? token = null);

    /// <summary>
    /// The timeout defaults to 60 seconds.
    /// </summary>
    public Task<Response<TResponse>> GetDownload<TResponse>(IHttpClientResonseAndRequest<TResponse> dto, string fullPath,
        bool shouldAlertOnErrors = true, bool shouldRedirectIfNotAuthenticated = true, int timeoutInSeconds = 60,
        CancellationToken? token = null);

    public Task<Response<TResponse>> GetCached<TResponse>(IHttpClientResonseAndRequest<TResponse> dto,
        bool shouldAlertOnErrors = true, bool shouldRedirectIfNotAuthenticated = true,
        TimeSpan? cacheTimeout = null,
        CancellationToken? token = null);

    /// <summary>
    /// Unlike the other methods, this takes a raw URI string instead of a DTO.
    /// </summary>
    Task<Response<DownloadResponseDto>> DownloadToFolder(string uri, string downloadDirectory,
        bool shouldAlertOnErrors = true, bool shouldRedirectIfNotAuthenticated = true, int timeoutInSeconds = 60, CancellationToken? token = null);
}
