/*
 * Has no request fields; UriFor returns the my-messages-data endpoint with no query.
 */
using obtavia.shared.ApiResponseDtos;

namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class MyMessagesData : IHttpClientResonseAndRequest<MyMessagesDataResponse>
    {
        public MyMessagesDataResponse Response { get; set; }
    }
}
