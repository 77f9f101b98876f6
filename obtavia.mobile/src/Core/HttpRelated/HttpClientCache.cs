/*
 * Keeps API responses in memory, keyed by the input model's full type name followed by its
 * serialized form, so two dtos of one type with equal values share an entry. Only valid responses
 * are stored, each with its own expiry. Expired entries stay until their key is fetched again and
 * replaced, or until they are removed.
 */
using System.Collections.Concurrent;
using obtavia.mobile.Core.SerializationRelated;
using obtavia.mobile.Core.Utils;
using obtavia.shared.MobileAppRelated.ApiInputModels;

namespace obtavia.mobile.Core.HttpRelated;

/// <summary>
/// Keeps valid responses per input model (its type and values) until they expire.
/// </summary>
public class HttpClientCache : IHttpClientCache
{
    private static readonly TimeSpan defaultCacheTimeout = TimeSpan.FromMinutes(5);

    private readonly ISerializationManager serializationManager;
    private readonly ConcurrentDictionary<string, (DateTime Expires, object Response)> responses = new();

    public HttpClientCache(ISerializationManager serializationManager)
    {
        this.serializationManager = serializationManager ?? throw new ArgumentNullException(nameof(serializationManager));
    }

    public async Task<Response<TResponse>> Execute<TResponse>(IHttpClientResonseAndRequest<TResponse> dto, Func<Task<Response<TResponse>>> func, TimeSpan? cacheTimeout = null)
    {
        var key = keyFor(dto);
        // An expired entry is not removed here. A fresh call overwrites it only if that call's
        // response is valid.
        if (responses.TryGetValue(key, out var cached) && cached.Expires > SystemTime.Now())
            return (Response<TResponse>)cached.Response;

        var response = await func();
        if (response.IsValid())
            responses[key] = (SystemTime.Now() + (cacheTimeout ?? defaultCacheTimeout), response);

        return response;
    }

    public void Remove<TResponse>(IHttpClientResonseAndRequest<TResponse> dto) => Remove((object)dto);

    public void Remove(params object[] inputModelsToEvictFromCache)
    {
        foreach (var inputModel in inputModelsToEvictFromCache)
            responses.TryRemove(keyFor(inputModel), out _);
    }

    private string keyFor(object inputModel) => inputModel.GetType().FullName + serializationManager.Serialize(inputModel);
}
