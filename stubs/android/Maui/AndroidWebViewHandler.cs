// Stand-in for MAUI's Android WebViewHandler: MAUI's own WebViewHandler over the Android WebView stand-in, with
// the mappings its Android build holds (load the source, back, reload, script).
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace StandIn;

public sealed class AndroidWebViewHandler : WebViewHandler
{
    /// <summary>Puts the Android mappings into MAUI's WebViewHandler mappers, before the app appends its own.</summary>
    public static void Install()
    {
        var mapper = (PropertyMapper<IWebView, IWebViewHandler>)Mapper;
        mapper[nameof(IWebView.Source)] = mapSource;
        CommandMapper[nameof(IWebView.GoBack)] = (handler, _, _) => native(handler).GoBack();
        CommandMapper[nameof(IWebView.Reload)] = (handler, _, _) => native(handler).Reload();
        CommandMapper["Eval"] = (handler, _, script) => native(handler).EvaluateJavascript(script as string ?? "");
    }

    protected override object CreatePlatformView() => new global::Android.Webkit.WebView();

    protected override void ConnectHandler(object platformView)
    {
        base.ConnectHandler(platformView);
        ((global::Android.Webkit.WebView)platformView).SetWebViewClient(new MauiWebViewClient(this));
    }

    static global::Android.Webkit.WebView native(IWebViewHandler handler) => (global::Android.Webkit.WebView)handler.PlatformView;

    /// <summary>A new source asks Navigating first, as MAUI's Android web view does, then loads with the view's cookies.</summary>
    static void mapSource(IWebViewHandler handler, IWebView webView)
    {
        var platformView = native(handler);
        if (webView.Cookies is { } cookies)
            platformView.Cookies = cookies;
        if (webView.Source is Microsoft.Maui.Controls.UrlWebViewSource { Url: { } url } && !webView.Navigating(WebNavigationEvent.NewPage, url))
            platformView.LoadUrl(url);
    }
}
