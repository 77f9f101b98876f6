/*
 * Android web view client that lets certificate errors through for one internal test server while
 * debug mode is on, and passes every other error to the default handling.
 */
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using obtavia.mobile.Core.Settings;

namespace obtavia.mobile.Platforms.Android.Core.WebViewClients;

public class CustomWebViewClient : MauiWebViewClient
{
    public CustomWebViewClient(WebViewHandler handler) : base(handler)
    {
        
    }

    public override void OnReceivedSslError(global::Android.Webkit.WebView view, global::Android.Webkit.SslErrorHandler handler,
        global::Android.Net.Http.SslError error)
    {
        if (AppSettings.InDebugMode && isInternalTestServer(error?.Url))
        {
            handler.Proceed();  // Ignore SSL error of the internal test server, in debug builds only
            return;
        }

        base.OnReceivedSslError(view, handler, error);
    }

    /// <summary>
    /// True only for an absolute https URL whose host is an IPv4 address starting with the given
    /// prefix; a null or unparsable URL gives false.
    /// </summary>
    private static bool isInternalTestServer(string? url)
        => Uri.TryCreate(url, UriKind.Absolute, out var uri)
           && uri.Scheme == Uri.UriSchemeHttps
           && uri.HostNameType == UriHostNameType.IPv4
           && uri.Host.StartsWith("10.200.22.", StringComparison.Ordinal);
}
