using System.Net;

namespace obtavia.mobile.Core.Cookies;

/// <summary>
/// The cookies the http client and the web views share.
/// </summary>
public interface ICookieStore
{
    CookieContainer GetContainer();
    void ClearDeviceCookies();
}
