using Microsoft.Maui.Controls.Platform;

namespace obtavia.mobile.Core.Effects;

/// <summary>
/// The portal pages need JavaScript and DOM storage, which Android's web view has off.
/// </summary>
public class DORVODORWebViewPlatformEffect : PlatformEffect
{
    protected override void OnAttached()
    {
        if (Control is global::Android.Webkit.WebView webView)
        {
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
        }
    }

    protected override void OnDetached()
    {
    }
}
