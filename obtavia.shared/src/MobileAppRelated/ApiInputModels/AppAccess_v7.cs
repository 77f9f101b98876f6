/*
 * Binds a request model to AppAccessResponse_v7 through IHttpClientResonseAndRequest.
 */
namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class AppAccess_v7 : IHttpClientResonseAndRequest<ApiResponseDtos.AppAccessResponse_v7>
    {
        public ApiResponseDtos.AppAccessResponse_v7 Response { get; set; }
    }
}
