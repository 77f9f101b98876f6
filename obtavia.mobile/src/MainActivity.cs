/*
 * Main Android activity that puts itself in the DI container, points the fingerprint plugin at
 * itself, creates the notification channel and sends new-message notification taps to
 * PushNotificationHandler. Because of SingleTask launch mode, a tap that arrives while the
 * activity is alive comes through OnNewIntent instead of starting a new instance. OnNewIntent and
 * OnResume both call handlePushNotificationClick, and that method clears the intent action so the
 * same tap is not handled twice. OnCreate has to run first because it sets serviceProvider, which
 * the other handlers use.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Microsoft.Maui;
using obtavia.mobile.Core.AndroidRelated;
using obtavia.mobile.Core.Alerts;
using obtavia.mobile.Core.PermissionsRelated;
using obtavia.shared;

using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace obtavia.mobile;

/// <summary>
/// The activity handles these configuration changes itself, so rotating or switching themes does
/// not recreate it or rerun OnCreate.
/// </summary>
[Activity(Theme = "@style/Theme.App.Starting", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
[IntentFilter([Constants.NewMessageCommand], Categories = ["android.intent.category.DEFAULT"])]
public class MainActivity : MauiAppCompatActivity
{
    IServiceProvider? serviceProvider;

    protected override void OnCreate(Android.OS.Bundle? bundle)
    {
        base.OnCreate(bundle);

        bootstrapMainActivity();
        bootstrapBiometrics();
        bootstrapLocalPushNotifications();
    }

    // Intents are delegated to OnResume
    protected override async void OnResume()
    {
        base.OnResume();

        // Intent is the launch intent or, after OnNewIntent, whatever the base class left there;
        // the action check filters out ordinary launches and intents already handled.
        await handlePushNotificationClick(Intent!);
    }

    protected override async void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);

        await handlePushNotificationClick(intent!);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
    {
        // The request code and grant results are not passed on; IPermissionInfo is only told that
        // a result came in.
        serviceProvider!.GetRequiredService<IPermissionInfo>().OnRequestPermissionsResult();
    }

    void bootstrapMainActivity()
    {
        serviceProvider = IPlatformApplication.Current!.Services;

        var mainActivityContainer = serviceProvider.GetRequiredService<IMainActivityContainer>();

        // Keeping this instance in the shared container lets services resolved elsewhere reach the
        // current activity.
        mainActivityContainer.Value = this;
    }

    void bootstrapBiometrics()
    {
        // The resolver always returns this instance, so fingerprint prompts show over this
        // activity.
        CrossFingerprint.SetCurrentActivityResolver(() => this);
    }

    void bootstrapLocalPushNotifications()
    {
        // The channel id and display name are the same string; Android does not duplicate a
        // channel whose id already exists, so running this on each OnCreate is fine.
        var channel = new NotificationChannel("ObtaVia_Notifications", "ObtaVia_Notifications", NotificationImportance.Default)
        {
            Description = "DORVODOR Portal Notifications about your benefits"
        };

        channel.EnableVibration(true);
        channel.EnableLights(true);

        var notificationManager = (NotificationManager)GetSystemService(NotificationService)!;

        notificationManager.CreateNotificationChannel(channel);
    }

    public async Task handlePushNotificationClick(Intent source)
    {
        if (!string.Equals(source.Action, Constants.NewMessageCommand, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        // Cleared so a later OnResume does not handle the same tap again.
        source.Action = null;
        
        var clickHandler = serviceProvider!.GetRequiredService<PushNotificationHandler>();

        // The handler gets the command constant, not anything read from the intent's extras.
        await clickHandler.Clicked(Constants.NewMessageCommand);
    }
}
