/*
 * Array of titled links, each with a Uri; a new response starts with an empty array rather than
 * null.
 */
using System;

namespace obtavia.shared.ApiResponseDtos
{
    public class DashboardLinksResponse
    {
        public DashboardLinksResponse()
        {
            DashboardLinks = new DashboardLink[0];
        }

        public DashboardLink[] DashboardLinks { get; set; }
    }

    public class DashboardLink
    {
        public string Title { get; set; }
        public Uri Uri { get; set; }
    }
}
