/*
 * Binds a request model to AppAccessResponse_v8 through IHttpClientResonseAndRequest.
 */
namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class AppAccess_v8 : IHttpClientResonseAndRequest<ApiResponseDtos.AppAccessResponse_v8>
    {
        public ApiResponseDtos.AppAccessResponse_v8 Response { get; set; }
    }
}
