/*
 * Output of GetInputModel: the endpoint kind and a model instance, which is null for unknown and
 * external URLs.
 */
namespace obtavia.shared.MobileAppRelated
{
    public class ResolveResult
    {
        public EndpointType EndpointType { get; set; }
        public object InputModel { get; set; }
    }
}
