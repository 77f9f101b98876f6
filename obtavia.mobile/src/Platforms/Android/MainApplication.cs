/*
 * Android's application class. It builds the shared MAUI app with the Android service
 * registrations added to the builder.
 */
using Android.App;
using Android.Runtime;
using obtavia.mobile.Core.Configuration;

namespace obtavia.mobile;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp(builder => builder.RegisterAndroidServices());
}
