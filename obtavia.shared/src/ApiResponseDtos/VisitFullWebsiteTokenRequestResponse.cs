/*
 * Reply carrying a Guid token for VisitFullWebsiteTokenRequest.
 */
using System;
namespace obtavia.shared.ApiResponseDtos
{
    public class VisitFullWebsiteTokenRequestResponse
    {
        public Guid Token { get; set; }
    }
}
