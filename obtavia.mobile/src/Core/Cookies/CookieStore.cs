using System.Net;

namespace obtavia.mobile.Core.Cookies;

/// <summary>
/// One cookie container for the http client and every web view.
/// </summary>
public class CookieStore : ICookieStore
{
    private readonly CookieContainer cookieContainer = new();

    public CookieContainer GetContainer() => cookieContainer;

    /// <summary>
    /// Expires every cookie, so none is sent again.
    /// </summary>
    public void ClearDeviceCookies()
    {
        foreach (Cookie cookie in cookieContainer.GetAllCookies())
            cookie.Expired = true;
    }
}
