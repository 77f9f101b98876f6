/*
 * Has no request fields; UriFor maps it to visit-full-website_v2, and the reply carries a token.
 */
namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class VisitFullWebsiteTokenRequest : IHttpClientResonseAndRequest<ApiResponseDtos.VisitFullWebsiteTokenRequestResponse>
    {
        public ApiResponseDtos.VisitFullWebsiteTokenRequestResponse Response { get; set; }
    }
}
