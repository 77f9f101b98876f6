/*
 * MobileUrlRegistry maps it to the v2 dashboard-information endpoint; Response is
 * DashboardInfoResponse_v1.
 */
namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class DashboardInfoInputModel : IHttpClientResonseAndRequest<ApiResponseDtos.DashboardInfoResponse_v1>
    {
        public ApiResponseDtos.DashboardInfoResponse_v1 Response { get; set; }
    }
}
