/*
 * Empty marker type that MobileUrlRegistry maps to default/privacy-policy.
 */
namespace obtavia.shared.MobileAppRelated.WebPageInputModels
{
    public class PrivacyPolicyInputModel
    {

    }
}
