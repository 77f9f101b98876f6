using obtavia.mobile.Shells;

namespace obtavia.mobile.Core.Security;

/// <summary>
/// The member is signed in while the dashboard shell is the main page.
/// </summary>
public class AuthenticationQuery
{
    public bool IsUserAuthenticated() => Application.Current?.MainPage is FlyoutAppShell;
}
