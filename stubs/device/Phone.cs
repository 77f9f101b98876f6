// Stand-in for the Android phone: the system side that starts the app, delivers the user's touches, keys,
// answers and notifications to it, and reads its screen as text.
using System.Text;
using Android.Content;
using Android.Runtime;
using Firebase.Messaging;
using obtavia.mobile;
using obtavia.mobile.Core.NotficationRelated;
using obtavia.mobile.Core.Utils;
using StandIn;

public class Phone
{
    TimeSpan clockOffset;
    MainActivity activity = null!;

    /// <summary>What Android does at launch: the application, then the launcher activity through its life cycle.</summary>
    public void Boot()
    {
        SystemTime.Now = () => DateTime.Now + clockOffset;
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        application.OnCreate();
        activity = new MainActivity { Intent = new Intent("android.intent.action.MAIN", null, application, typeof(MainActivity)) };
        activity.PerformCreate(null);
        activity.PerformStart();
        activity.PerformResume();
    }

    /// <summary>Runs work on the UI thread, then waits until the app is idle.</summary>
    public void Run(Action work)
    {
        DeviceHost.Loop.Post(_ => work(), null);
        DeviceHost.Loop.WaitIdle();
    }

    public string Do(string command)
    {
        var (verb, rest) = command.IndexOf(' ') is var space and > 0 ? (command[..space], command[(space + 1)..].Trim()) : (command, "");
        var done = true;
        switch (verb)
        {
            case "screen":
                break;
            case "wait":
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest)));
                break;
            case "answer":
            case "finger":
            case "permission":
                done = DeviceHost.Answer(verb == "answer" ? "alert" : verb, rest);
                break;
            default:
                done = DeviceHost.Loop.Invoke(() => onUiThread(verb, rest));
                break;
        }
        DeviceHost.Loop.WaitIdle();
        return (done ? "" : $"(nothing to {command})\n") + Screen();
    }

    bool onUiThread(string verb, string rest)
    {
        switch (verb)
        {
            case "tap":
                return Screens.Tap(rest);
            case "switch":
                if (Screens.Find<Switch>(_ => true) is not { } toggle)
                    return false;
                toggle.IsToggled = rest == "on";
                return true;
            case "type":
                var fieldAndText = rest.Split(' ', 2);
                if (Screens.Find<Entry>(e => e.Placeholder == fieldAndText[0]) is not { } entry)
                    return false;
                entry.Text = fieldAndText.ElementAtOrDefault(1) ?? "";
                return true;
            case "link":
                return Screens.WebView()?.FollowLink(rest) == true;
            case "submit":
                return Screens.WebView()?.Submit(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.ElementAtOrDefault(1) ?? "")) == true;
            case "back":
                if (DeviceHost.ShownDialog is { } dialog)
                    dialog.Cancel();
                else
                    activity.OnBackPressed();
                return true;
            case "sleep":
                activity.PerformPause();
                activity.PerformStop();
                return true;
            case "resume":
                // The number after resume, in minutes, is added to the clock offset that
                // SystemTime.Now reads, so "resume 90" makes the app see 90 minutes more than real
                // time; a real phone's clock does not move on resume.
                clockOffset += TimeSpan.FromMinutes(rest.Length > 0 ? double.Parse(rest) : 0);
                activity.PerformRestart();
                activity.PerformStart();
                activity.PerformResume();
                return true;
            case "push-token":
                new FirebaseMessaging().OnNewToken(rest);
                return true;
            case "push":
                var parts = rest.Split('|');
                new FirebaseMessaging().OnMessageReceived(new RemoteMessage(parts[0], parts.ElementAtOrDefault(1), parts.ElementAtOrDefault(2)));
                return true;
            case "notifications":
                return true;
            case "open-notification":
                var index = int.Parse(rest) - 1;
                if (index < 0 || index >= DeviceHost.Notifications.Count)
                    return false;
                var notification = DeviceHost.Notifications[index];
                // Opening removes the notification whatever its settings; Android removes a tapped
                // notification only when it was built to auto-cancel.
                DeviceHost.Notifications.RemoveAt(index);
                activity.PerformNewIntent(notification.ContentIntent!.Intent);
                return true;
            default:
                return false;
        }
    }

    /// <summary>The screen as text: the page, then any HUD and open prompt, the notifications and what the phone did.</summary>
    public string Screen() => DeviceHost.Loop.Invoke(() =>
    {
        var text = new StringBuilder(Screens.Render());
        if (DeviceHost.HudText is { } hud)
            text.AppendLine($"HUD: {hud}");
        if (DeviceHost.Pending is { } prompt)
            text.AppendLine($"{prompt.Kind}: {prompt.Title} | {prompt.Message} | {string.Join(" / ", prompt.Answers)}");
        for (var i = 0; i < DeviceHost.Notifications.Count; i++)
            text.AppendLine($"notification {i + 1}: {DeviceHost.Notifications[i].Title} - {DeviceHost.Notifications[i].Text}");
        foreach (var happened in DeviceHost.TakeEvents())
            text.AppendLine($"phone: {happened}");
        return text.ToString();
    });
}
