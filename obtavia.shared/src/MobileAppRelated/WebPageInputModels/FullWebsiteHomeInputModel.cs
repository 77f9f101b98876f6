/*
 * Empty marker type that MobileUrlRegistry maps to the base URI itself.
 */
namespace obtavia.shared.MobileAppRelated.WebPageInputModels
{
    public class FullWebsiteHomeInputModel
    {

    }
}
