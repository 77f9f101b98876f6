/*
 * Has no request fields, so UriFor returns the bare id-card_v2 endpoint; Response is
 * IdCardApplicationDocumentIdsResponse.
 */
using obtavia.shared.ApiResponseDtos;

namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class IdCardApplicationDocumentIds : IHttpClientResonseAndRequest<IdCardApplicationDocumentIdsResponse>
    {
        public IdCardApplicationDocumentIdsResponse Response { get; set; }
    }
}
