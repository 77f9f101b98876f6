/*
 * Empty marker type that MobileUrlRegistry maps to the host root as a web-app page.
 */
namespace obtavia.shared.MobileAppRelated.WebAppInputModels
{
    public class MyDashboardInputModel
    {

    }
}
