/*
 * Shared string names for headers, cookies, a mobile URL scheme, a token parameter and request
 * markers; changing a value changes the name that other code sends or matches.
 */
namespace obtavia.shared
{
    public static class Constants
    {
        public const string NewMessageCommand = "newMessageCommand";
        public const string IsNotAuthenticatedRedirectCustomHeader = "X-obtavia-Is-Not-Autenticated-Redirect";
        public const string ApplicationName = "obtavia.core.web";
        public const string UserManualContent = "user-manual-content";
        public const string ProvidersAccountActivator = "providers-account-activator";
        public const string MfaCookieCookieName = "_dorvodor.mc2";
        /// <summary>
        /// The members below are static fields, not const, so callers read them at run time instead
        /// of compiling the values in.
        /// </summary>
        public static string MobileAppVersionKeyName = "ObtaViaMobileVersion";
        public static string DeviceIdName = "ObtaViaDeviceId";

        public static string DORVODORMobileScheme = "obtaviamobile";
        public static string DORVODORMobileAuthTokenName = "aToken";

        public static string RequestTypeName = "RequestType";
        public static string RequestTypeHttpClient = "HttpClient";
        public static string RequestTypeWebView = "WebView";

        public static string IsLTTName = "IsLTT";
    }
}
