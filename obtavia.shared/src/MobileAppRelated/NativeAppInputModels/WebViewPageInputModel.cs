/*
 * Target URL for a web view. GetInputModel sets WebUri for web-app links and leaves both flags
 * false.
 */
using System;
namespace obtavia.shared.MobileAppRelated.NativeAppInputModels
{
    public class WebViewPageInputModel
    {
        public Uri WebUri { get; set; }
        public bool RefreshWebPageOnAppearing { get; set; }
        public bool IsLoginView { get; set; }
    }
}
