/*
 * Asks the portal which apps the member may use and keeps those registered remote apps whose own
 * HasAccess check accepts the returned access data. A failed call gives an invalid result with an
 * empty list instead of throwing, so callers check IsValid before they use the list.
 */
using obtavia.mobile.Core.AppAccessRelated.RemoteApps;
using obtavia.mobile.Core.HttpRelated;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated.ApiInputModels;

namespace obtavia.mobile.Core.AppAccessRelated;

/// <summary>
/// The portal apps the member may use, in their SortOrder name order.
/// </summary>
public class RemoteAppsRetriever
{
    private readonly IHttpClient httpClient;
    private readonly IEnumerable<IRemoteApp> remoteApps;

    public RemoteAppsRetriever(IHttpClient httpClient, IEnumerable<IRemoteApp> remoteApps)
    {
        this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        this.remoteApps = remoteApps ?? throw new ArgumentNullException(nameof(remoteApps));
    }

    public async Task<Result> FetchAuthorizedRemoteApps()
    {
        var response = await httpClient.Get<AppAccessResponse_v9>(new AppAccess_v9());
        if (!response.IsValid())
            return new Result(false, []);

        // ResponseDto is not null here because IsValid has just checked it. The apps are ordered
        // by their class names, so the order follows how those types are named.
        return new Result(true, remoteApps
            .Where(x => x.HasAccess(response.ResponseDto!.AppAccess))
            .OrderBy(x => x.GetType().Name)
            .ToList());
    }

    public class Result
    {
        public Result(bool isValid, IReadOnlyList<IRemoteApp> authorizedRemoteApps)
        {
            IsValid = isValid;
            AuthorizedRemoteApps = authorizedRemoteApps;
        }

        public bool IsValid { get; }

        public IReadOnlyList<IRemoteApp> AuthorizedRemoteApps { get; }
    }
}
