// Stand-in for the phone itself: what its user answers, what it reports, its notification shade and its storage.
using Android.App;

namespace StandIn;

/// <summary>A question the phone shows and the user answers (an alert, the fingerprint prompt, a permission request).</summary>
public record Prompt(string Kind, string Title, string Message, string[] Answers, TaskCompletionSource<string> Result);

/// <summary>A notification posted to the shade, with the intent its tap delivers.</summary>
public record PostedNotification(int Id, string? Title, string? Text, PendingIntent? ContentIntent);

/// <summary>
/// The device's own state. The app reaches it only through the Android, MAUI and vendor stand-ins;
/// the device program and the tests drive it.
/// </summary>
public static class DeviceHost
{
    static readonly object gate = new();
    static readonly List<string> events = new();
    static readonly List<Prompt> prompts = new();
    static Dictionary<string, string>? permissions;

    /// <summary>The folder that holds the app's private storage and the device's settings; kept between runs.</summary>
    public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "obtavia-device");

    public static DeviceLoop Loop { get; set; } = new();

    public static Activity? CurrentActivity { get; set; }

    public static Dialog? ShownDialog { get; set; }

    public static string? HudText { get; set; }

    public static List<PostedNotification> Notifications { get; } = new();

    /// <summary>Records what the phone did (opened a browser, dialled, shared a file...).</summary>
    public static void Report(string text)
    {
        lock (gate)
            events.Add(text);
    }

    /// <summary>Returns and clears what the phone did since the last call.</summary>
    public static List<string> TakeEvents()
    {
        lock (gate)
        {
            var taken = events.ToList();
            events.Clear();
            return taken;
        }
    }

    public static Prompt? Pending
    {
        get
        {
            lock (gate)
                return prompts.FirstOrDefault();
        }
    }

    public static Task<string> Ask(string kind, string title, string message, params string[] answers)
    {
        var prompt = new Prompt(kind, title, message, answers, new TaskCompletionSource<string>());
        lock (gate)
            prompts.Add(prompt);
        return prompt.Result.Task;
    }

    /// <summary>Answers the first open prompt of that kind; false when none offers that answer.</summary>
    public static bool Answer(string kind, string answer)
    {
        Prompt? prompt;
        lock (gate)
        {
            prompt = prompts.FirstOrDefault(p => p.Kind == kind);
            var chosen = prompt?.Answers.FirstOrDefault(a => string.Equals(a, answer, StringComparison.OrdinalIgnoreCase));
            if (prompt is null || chosen is null)
                return false;
            prompts.Remove(prompt);
            answer = chosen;
        }
        Loop.Post(_ => prompt.Result.SetResult(answer), null);
        return true;
    }

    public static void PostNotification(int id, Notification notification)
    {
        lock (gate)
        {
            Notifications.RemoveAll(n => n.Id == id);
            Notifications.Add(new PostedNotification(id, notification.Title, notification.Text, notification.ContentIntent));
        }
        Report($"notification posted: {notification.Title} - {notification.Text}");
    }

    /// <summary>granted, denied (may ask again), never (refused for good), or unset.</summary>
    public static string PermissionState(string permission)
    {
        lock (gate)
            return loadPermissions().GetValueOrDefault(permission, "unset");
    }

    public static void SetPermissionState(string permission, string state)
    {
        lock (gate)
        {
            loadPermissions()[permission] = state;
            Directory.CreateDirectory(DataDirectory);
            File.WriteAllLines(permissionsFile, permissions!.Select(p => $"{p.Key}={p.Value}"));
        }
    }

    static string permissionsFile => Path.Combine(DataDirectory, "permissions.txt");

    static Dictionary<string, string> loadPermissions() => permissions ??= File.Exists(permissionsFile)
        ? File.ReadAllLines(permissionsFile).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
        : new Dictionary<string, string>();
}
