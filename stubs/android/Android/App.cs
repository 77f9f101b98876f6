// Stand-in for the Android SDK's Android.App types that the app names (no Android device or SDK here).
using Android.Content;
using Android.Content.PM;
using Android.OS;
using StandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
        public string[]? Categories { get; set; }
    }

    /// <summary>The application object; Android creates it before any activity.</summary>
    public class Application : Context
    {
        public static Context Context { get; internal set; } = new Application();

        public virtual void OnCreate()
        {
            Context = this;
        }
    }

    /// <summary>An activity: the device calls its Perform* methods as Android's activity thread does.</summary>
    public class Activity : Context
    {
        public Intent? Intent { get; set; }

        protected virtual void OnCreate(Bundle? savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle? savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnRestart() { }
        protected virtual void OnNewIntent(Intent? intent) { }
        public virtual void OnBackPressed() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void PerformCreate(Bundle? bundle)
        {
            OnCreate(bundle);
            OnPostCreate(bundle);
        }

        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();
        public void PerformRestart() => OnRestart();
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        public Permission CheckSelfPermission(string permission) =>
            DeviceHost.PermissionState(permission) == "granted" ? Permission.Granted : Permission.Denied;

        public bool ShouldShowRequestPermissionRationale(string permission) => DeviceHost.PermissionState(permission) == "denied";

        /// <summary>Asks the user (the device host) and reports the answer to OnRequestPermissionsResult.</summary>
        public async void RequestPermissions(string[] permissions, int requestCode)
        {
            var answer = await DeviceHost.Ask("permission", "Allow access", string.Join(", ", permissions), "grant", "deny", "never");
            foreach (var permission in permissions)
                DeviceHost.SetPermissionState(permission, answer == "grant" ? "granted" : answer == "deny" ? "denied" : "never");
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(CheckSelfPermission).ToArray());
        }
    }

    /// <summary>A dialog window shown over the activity (AndHUD's progress dialog).</summary>
    public class Dialog : IDialogInterface
    {
        IDialogInterfaceOnCancelListener? cancelListener;

        public bool IsCancelable { get; private set; }
        public Action? Dismissed { get; set; }
        public void SetCancelable(bool flag) => IsCancelable = flag;
        /// <summary>
        /// In this stub a touch outside is ignored, whereas Android cancels the dialog when this is
        /// set to true.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener? listener) => cancelListener = listener;

        /// <summary>Back on a shown dialog cancels it when it is cancelable: it is dismissed, then its listener runs.</summary>
        public void Cancel()
        {
            // Android's Dialog.cancel cancels even a dialog that is not cancelable, since
            // cancelable only governs back and outside touches. This stub does nothing in that
            // case.
            if (!IsCancelable)
                return;
            Dismissed?.Invoke();
            cancelListener?.OnCancel(this);
        }
    }

    public enum NotificationImportance
    {
        Default = 3,
    }

    public class NotificationChannel
    {
        /// <summary>
        /// The name and importance are dropped here, while Android keeps them on the channel.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) => Id = id;
        public string Id { get; }
        public string? Description { get; set; }
        public void EnableVibration(bool enable) { }
        public void EnableLights(bool enable) { }
    }

    /// <summary>Posts notifications to the device host's shade, only on channels that exist.</summary>
    public class NotificationManager
    {
        internal static readonly NotificationManager Instance = new();
        readonly HashSet<string> channels = new();

        public static NotificationManager? FromContext(Context context) => Instance;

        public void CreateNotificationChannel(NotificationChannel channel) => channels.Add(channel.Id);

        public void Notify(int id, Notification notification)
        {
            if (channels.Contains(notification.ChannelId))
                DeviceHost.PostNotification(id, notification);
        }
    }

    public class Notification
    {
        public string ChannelId { get; init; } = "";
        public string? Title { get; init; }
        public string? Text { get; init; }
        public PendingIntent? ContentIntent { get; init; }

        public class Builder
        {
            readonly string channelId;
            string? title, text;
            PendingIntent? contentIntent;

            public Builder(Context context, string channelId) => this.channelId = channelId;
            public Builder SetContentTitle(string? value) { title = value; return this; }
            public Builder SetContentText(string? value) { text = value; return this; }
            /// <summary>
            /// Auto-cancel and the icon are ignored in this stub. Android removes an auto-cancel
            /// notification on tap and will not post one without a valid small icon.
            /// </summary>
            public Builder SetAutoCancel(bool value) => this;
            public Builder SetContentIntent(PendingIntent? value) { contentIntent = value; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Notification Build() => new() { ChannelId = channelId, Title = title, Text = text, ContentIntent = contentIntent };
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728,
        Immutable = 67108864,
    }

    /// <summary>An intent handed to the system to start an activity later (a notification tap).</summary>
    public class PendingIntent
    {
        PendingIntent(Intent intent) => Intent = intent;
        public Intent Intent { get; }
        /// <summary>
        /// The request code and flags are ignored, so every call returns a new pending intent.
        /// Android uses them to match and update existing pending intents.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(intent);
    }
}
