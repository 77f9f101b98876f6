// Stand-in for MAUI's Android MauiApplication: builds the app once the platform is ready and holds it as
// IPlatformApplication.Current.
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using StandIn;

namespace Microsoft.Maui;

public abstract class MauiApplication : global::Android.App.Application, IPlatformApplication
{
    protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
    {
    }

    public IServiceProvider Services { get; private set; } = null!;

    public IApplication Application { get; private set; } = null!;

    protected abstract MauiApp CreateMauiApp();

    public override void OnCreate()
    {
        AndroidPlatform.Install(GetType().Assembly);
        AndroidWebViewHandler.Install();
        IPlatformApplication.Current = this;
        Services = CreateMauiApp().Services;
        Application = Services.GetRequiredService<IApplication>();
        base.OnCreate();
    }
}
