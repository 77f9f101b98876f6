/*
 * Empty marker type that MobileUrlRegistry maps to the support-case web-app page.
 */
namespace obtavia.shared.MobileAppRelated.WebAppInputModels
{
    public class SupportCaseInputModel
    {

    }
}
