/*
 * Declares navigation to the website's home page or to a given URI.
 */
namespace obtavia.mobile.Core.Navigation;

public interface IVisitFullWebsiteNavigator
{
    Task NavigateToWebsiteHome();
    Task NavigateTo(Uri uri);
}
