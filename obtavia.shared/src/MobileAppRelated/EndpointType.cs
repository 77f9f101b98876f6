/*
 * Kinds of URL that MobileUrlRegistry.GetInputModel reports in a ResolveResult.
 */
namespace obtavia.shared.MobileAppRelated
{
    public enum EndpointType
    {
        ExternalUrl,
        UnknownInternalUrl,
        ApiEndpoint,
        NativePage,
        WebApp,
        KnownInternalUrl,
    }
}
