/*
 * For GET, UriFor adds PushNotificationNewToken and Platform to the query when they are not blank;
 * for POST the URL stays bare.
 */
using obtavia.shared.ApiResponseDtos;

namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class PushNotificationTokenAddNew : IHttpClientResonseAndRequest<PushNotificationTokenAddNewResponse>
    {
        public PushNotificationTokenAddNewResponse Response { get; set; }
        public string PushNotificationNewToken { get; set; }
        public string Platform { get; set; }
    }
}
