/*
 * Navigates by input model: sets the main page or its flyout detail, resolves a page, or pushes
 * one.
 */
namespace obtavia.mobile.Core.Navigation;

public interface IPageNavigator
{
    Task UpdateMainPage(object inputModel);
    Task UpdateMainPageFlyout(object detailInputModel);
    Page GetPage(object inputModel);
    Task PushAsync(object inputModel);
}
