/*
 * For GET, UriFor adds Token and a non-blank Url as query parameters on
 * default/mobile/visit-full-website.
 */
using System;
namespace obtavia.shared.MobileAppRelated.WebPageInputModels
{
    public class VisitFullWebsiteRequestInputModel
    {
        public Guid Token { get; set; }
        public string Url { get; set; }
    }
}
