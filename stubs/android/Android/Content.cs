// Stand-in for the Android SDK's Android.Content, .Content.PM, .OS, .Runtime and Java.Lang types that the app names.
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        /// <summary>
        /// Any name other than the notification service gives null in this stub. Android returns
        /// the matching system service.
        /// </summary>
        public object? GetSystemService(string name) => name == NotificationService ? App.NotificationManager.Instance : null;
    }

    public class Intent
    {
        public Intent(string? action, global::Android.Net.Uri? uri, Context context, Type type)
        {
            Action = action;
            ComponentType = type;
        }

        public string? Action { get; set; }
        public Type ComponentType { get; }
    }

    public interface IDialogInterface
    {
        void Cancel();
    }

    public interface IDialogInterfaceOnCancelListener
    {
        void OnCancel(IDialogInterface dialog);
    }
}

namespace Android.Net
{
    public class Uri
    {
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple,
        SingleTop,
        SingleTask,
        SingleInstance,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer,
    }
}

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant
    {
    }
}
