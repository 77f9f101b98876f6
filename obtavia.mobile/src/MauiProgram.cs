/*
 * Builds the MAUI app: it registers App and the bundled fonts, hands the builder to the shared
 * ContainerRegistry and then to the platform callback, adds the App Center logger, and publishes
 * the built services. Platform registration runs after the shared one, so it can add to what the
 * registry set up.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.LifecycleEvents;
using obtavia.mobile.Core.IOC;
using obtavia.mobile.Core.Logging;

namespace obtavia.mobile;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp(Action<MauiAppBuilder> registerPlatformServices)
    {
        var mauiAppBuilder = MauiApp.CreateBuilder();

        ContainerRegistry.RegisterServices(mauiAppBuilder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                // The second argument is the alias XAML uses as a FontFamily, for example "fab"
                // for the brand icons.
                fonts.AddFont("Font Awesome 6 Brands-Regular-400.otf", "fab");
                fonts.AddFont("Font Awesome 6 Free-Regular-400.otf", "far");
                fonts.AddFont("Font Awesome 6 Free-Solid-900.otf", "fas");
            }));
            
        registerPlatformServices(mauiAppBuilder);

        mauiAppBuilder.AddAppCenterLogger();

        var app = mauiAppBuilder.Build();

        // This static provider is set only after Build, so it is null while the builder is still
        // being configured.
        ServiceContainer.ServiceProvider = app.Services;

        return app;
    }
}
