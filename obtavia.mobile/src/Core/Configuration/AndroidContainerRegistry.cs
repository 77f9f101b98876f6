/*
 * Adds Android-specific setup to the MAUI app builder and returns the same builder so calls can be
 * chained. It pairs the web view effect with its platform implementation and registers the
 * activity container and file launcher for dependency injection. It also appends a web view
 * handler mapping that installs a custom client and extends the user agent.
 */
using Android.Webkit;
using Microsoft.Maui.Handlers;
using obtavia.mobile.Core.DeviceInfoRelated;
using obtavia.mobile.Core.Effects;
using obtavia.mobile.Core.AndroidRelated;
using obtavia.mobile.Core.FileIO;
using obtavia.mobile.Core.IOC;
using obtavia.mobile.Platforms.Android.Core.FileIO;
using obtavia.mobile.Platforms.Android.Core.WebViewClients;
using Microsoft.Extensions.DependencyInjection;

namespace obtavia.mobile.Core.Configuration
{
    public static class AndroidContainerRegistry
    {
        public static MauiAppBuilder RegisterAndroidServices(this MauiAppBuilder source)
        {
            source.ConfigureEffects(effectsBuilder =>
            {
                effectsBuilder.Add<DORVODORWebViewEffect, DORVODORWebViewPlatformEffect>();
            });

            // A singleton, so every consumer that resolves the container shares one activity
            // reference.
            source.Services.AddSingleton<IMainActivityContainer, MainActivityContainer>();
            // Transient, so each resolution creates a new launcher.
            source.Services.AddTransient<IFileLauncher, AndroidFileLauncher>();

            WebViewHandler.Mapper.AppendToMapping("WebViewClient", (handler, view) =>
            {
                var nativeWebView = (Android.Webkit.WebView)handler.PlatformView;
                nativeWebView.Settings.SetSupportMultipleWindows(false);
                nativeWebView.SetWebViewClient(new CustomWebViewClient((WebViewHandler)handler));

                // Resolved through the static service provider when a handler runs this mapping,
                // so that provider must already be set by then.
                var deviceInfo = ServiceContainer.ServiceProvider.GetRequiredService<IDeviceInfo>();
                // Keeps the platform's default user agent and appends the device-specific suffix
                // after a space.
                nativeWebView.Settings.UserAgentString = $"{nativeWebView.Settings.UserAgentString} {deviceInfo.GetWebUserAgent()}";
            });

            return source;
        }
    }
}
