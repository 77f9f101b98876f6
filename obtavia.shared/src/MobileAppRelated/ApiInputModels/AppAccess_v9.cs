/*
 * Request model for app-access_v9, typed to AppAccessResponse_v9 through
 * IHttpClientResonseAndRequest.
 */
namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class AppAccess_v9 : IHttpClientResonseAndRequest<ApiResponseDtos.AppAccessResponse_v9>
    {
        public ApiResponseDtos.AppAccessResponse_v9 Response { get; set; }
    }
}
