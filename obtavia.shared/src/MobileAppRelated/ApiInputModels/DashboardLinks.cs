/*
 * Has no request fields, so UriFor returns the bare dashboard-links_v2 endpoint.
 */
using obtavia.shared.ApiResponseDtos;

namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class DashboardLinks : IHttpClientResonseAndRequest<DashboardLinksResponse>
    {
        public DashboardLinksResponse Response { get; set; }
    }
}
