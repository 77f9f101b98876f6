/*
 * Has no request fields; UriFor returns the logout_v2 endpoint unchanged.
 */
using obtavia.shared.ApiResponseDtos;
namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class Logout : IHttpClientResonseAndRequest<LogoutResponse>
    {
        public LogoutResponse Response { get; set; }
    }
}
