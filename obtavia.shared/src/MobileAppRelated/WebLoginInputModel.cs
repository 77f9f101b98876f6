/*
 * Maps to default/login for UriFor, but GetInputModel resolves that URL to MainPageInputModel.
 */
namespace obtavia.shared.MobileAppRelated
{
    public class WebLoginInputModel
    {

    }
}
