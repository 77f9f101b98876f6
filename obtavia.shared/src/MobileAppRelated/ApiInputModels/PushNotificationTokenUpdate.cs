/*
 * Carries a user account id, the old and new tokens and the platform. UriFor's GET form adds each
 * non-blank one, UserAccountId included, as a query parameter.
 */
using System;
using obtavia.shared.ApiResponseDtos;
namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class PushNotificationTokenUpdate : IHttpClientResonseAndRequest<PushNotificationTokenUpdateResponse>
    {
        public PushNotificationTokenUpdateResponse Response { get; set; }
        public Guid UserAccountId { get; set; }
        public string PushNotificationOldToken { get; set; }
        public string PushNotificationNewToken { get; set; }
        public string Platform { get; set; }
    }
}
