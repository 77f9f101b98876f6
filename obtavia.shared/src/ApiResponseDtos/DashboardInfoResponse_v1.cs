/*
 * List of announcement strings that starts as an empty list.
 */
using System.Collections.Generic;

namespace obtavia.shared.ApiResponseDtos
{
    public class DashboardInfoResponse_v1
    {
        public IList<string> Announcements { get; set; } = new List<string>();
    }
}
