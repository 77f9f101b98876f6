// Stand-in for MAUI's Android MauiAppCompatActivity: creates the window and turns the activity's life cycle into
// the window's, as MAUI's Android life cycle events do.
using Android.OS;
using StandIn;

namespace Microsoft.Maui;

public class MauiAppCompatActivity : global::Android.App.Activity
{
    IWindow? window;

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        DeviceHost.CurrentActivity = this;
        window = AndroidPlatform.CreateWindow(IPlatformApplication.Current!);
    }

    protected override void OnPostCreate(Bundle? savedInstanceState) => window?.Created();

    protected override void OnResume() => window?.Activated();

    protected override void OnPause() => window?.Deactivated();

    protected override void OnStop() => window?.Stopped();

    protected override void OnRestart() => window?.Resumed();

    /// <summary>Back goes to the window; when nothing takes it, Android moves the app to the background.</summary>
    public override void OnBackPressed()
    {
        if (window?.BackButtonClicked() == true)
            return;
        DeviceHost.Report("app moved to the background");
        PerformPause();
        PerformStop();
    }
}
