/*
 * Choice passed to UriFor: Get adds model properties as a query string, and Post does not.
 */
namespace obtavia.shared.MobileAppRelated
{
    public enum HttpRequestType
    {
        Get,
        Post,
    }
}
