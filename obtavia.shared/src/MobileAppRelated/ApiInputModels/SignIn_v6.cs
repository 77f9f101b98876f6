/*
 * Carries Token; UriFor maps it to login_v6, and the reply type is SignIn_v4Response.
 */
using obtavia.shared.ApiResponseDtos;

namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class SignIn_v6 : IHttpClientResonseAndRequest<SignIn_v4Response>
    {
        public string Token { get; set; }
        public SignIn_v4Response Response { get; set; }
    }
}
