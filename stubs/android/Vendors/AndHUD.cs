// Stand-in for AndroidHUD's AndHUD (not served here): a progress dialog over the activity, shown on the device.
using Android.App;
using Android.Content;
using StandIn;

namespace AndroidHUD
{
    public enum MaskType
    {
        None = 1,
        Clear,
        Black,
    }

    public class AndHUD
    {
        public static AndHUD Shared { get; } = new();

        public Dialog? CurrentDialog { get; private set; }

        /// <summary>Shows the status, or changes the text of the dialog already shown; a cancel callback makes back cancel it.</summary>
        public void Show(Context context, string? status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null,
            Action? clickCallback = null, bool centered = true, Action? cancelCallback = null)
        {
            CurrentDialog ??= new Dialog { Dismissed = () => Dismiss() };
            if (cancelCallback is not null)
            {
                CurrentDialog.SetCancelable(true);
                CurrentDialog.SetOnCancelListener(new CancelCallback(cancelCallback));
            }
            DeviceHost.ShownDialog = CurrentDialog;
            DeviceHost.HudText = status;
        }

        public void Dismiss(Context? context = null)
        {
            CurrentDialog = null;
            DeviceHost.ShownDialog = null;
            DeviceHost.HudText = null;
        }

        sealed class CancelCallback : Java.Lang.Object, IDialogInterfaceOnCancelListener
        {
            readonly Action callback;
            public CancelCallback(Action callback) => this.callback = callback;
            public void OnCancel(IDialogInterface dialog) => callback();
        }
    }
}
