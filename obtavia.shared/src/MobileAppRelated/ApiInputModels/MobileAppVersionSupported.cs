/*
 * Has no request fields; UriFor returns the app-version-supported endpoint, and Response holds the
 * two version strings.
 */
namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class MobileAppVersionSupported : IHttpClientResonseAndRequest<ApiResponseDtos.MobileAppVersionSupportedResponse>
    {
        public ApiResponseDtos.MobileAppVersionSupportedResponse Response { get; set; }
    }
}
