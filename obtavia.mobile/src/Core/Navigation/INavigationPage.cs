namespace obtavia.mobile.Core.Navigation;

/// <summary>
/// Marks a page that is navigated to by its input model.
/// </summary>
public interface INavigationPage
{
}
