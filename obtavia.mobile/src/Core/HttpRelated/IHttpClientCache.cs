/*
 * Declares a cache keyed by request DTO: Execute runs the given function, with an optional
 * timeout, and Remove evicts entries by DTO or by input models.
 */
namespace obtavia.mobile.Core.HttpRelated;

using obtavia.shared.MobileAppRelated.ApiInputModels;

public interface IHttpClientCache
{
    Task<Response<TResponse>> Execute<TResponse>(IHttpClientResonseAndRequest<TResponse> dto, Func<Task<Response<TResponse>>> func, TimeSpan? cacheTimeout = null);
    void Remove<TResponse>(IHttpClientResonseAndRequest<TResponse> dto);
    void Remove(params object[] inputModelsToEvictFromCache);
}
