// Stand-in for MAUI's Android MauiWebViewClient: turns the native web view's page loads into the MAUI WebView's
// Navigating and Navigated events.
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui.Platform;

public class MauiWebViewClient : global::Android.Webkit.WebViewClient
{
    readonly WeakReference<WebViewHandler> handler;
    WebNavigationResult navigationResult = WebNavigationResult.Success;

    public MauiWebViewClient(WebViewHandler handler) => this.handler = new WeakReference<WebViewHandler>(handler);

    IWebView? virtualView => handler.TryGetTarget(out var target) ? target.VirtualView : null;

    public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, string url) =>
        virtualView?.Navigating(WebNavigationEvent.NewPage, url) ?? false;

    public override void OnPageStarted(global::Android.Webkit.WebView view, string url) => navigationResult = WebNavigationResult.Success;

    public override void OnReceivedError(global::Android.Webkit.WebView view, string url, string description) => navigationResult = WebNavigationResult.Failure;

    public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
    {
        if (virtualView is not { } webView)
            return;
        // Only CanGoBack is refreshed here, whereas MAUI's client also updates CanGoForward when a
        // page finishes.
        webView.CanGoBack = view.CanGoBack();
        webView.Navigated(view.CurrentNavigationEvent, url, navigationResult);
    }
}
