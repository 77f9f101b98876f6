/*
 * Android side of the loading overlay, built on the shared AndHUD instance and the activity held
 * by the container. It shows a plain overlay and can later re-show it as a dialog the user can
 * cancel. On dismissal it detaches the cancel listener.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidHUD;
using Java.Lang;
using obtavia.mobile.Core.AndroidRelated;

namespace obtavia.mobile.Core.Alerts
{
    public class HUDNative : Java.Lang.Object, IHUDNative
    {
        private readonly IMainActivityContainer mainActivityContainer;

        public HUDNative(IMainActivityContainer mainActivityContainer)
        {
            this.mainActivityContainer = mainActivityContainer ?? throw new ArgumentNullException(nameof(mainActivityContainer));
        }

        public void ShowLoading(string message = "Please wait")
        {
            AndHUD.Shared.Show(mainActivityContainer.Value, message);
        }

        public void Hide()
        {
            AndHUD.Shared.Dismiss();

            // The listener is cleared after dismissal, so a dialog object AndHUD still holds no
            // longer calls the earlier cancel action.
            if (AndHUD.Shared.CurrentDialog != null)
            {
                AndHUD.Shared.CurrentDialog.SetOnCancelListener(null);
            }
        }

        public void ShowLoadingDialogWithCancel(Action cancelFunc)
        {
            // Returns without change when no dialog is current, for example after the overlay was
            // already dismissed.
            if (AndHUD.Shared.CurrentDialog == null)
            {
                return;
            }

            AndHUD.Shared.CurrentDialog.SetCancelable(true);
            // The dialog is cancelable but not on an outside touch, so a back press cancels it and
            // a tap outside does not.
            AndHUD.Shared.CurrentDialog.SetCanceledOnTouchOutside(false);
            AndHUD.Shared.CurrentDialog.SetOnCancelListener(new CancelDialogClass(cancelFunc));

            AndHUD.Shared.Show(mainActivityContainer.Value, "Still loading, press the back button to cancel...", -1, MaskType.Black, null, null, true, cancelFunc);
        }
    }

    /// <summary>
    /// Wraps the action as an Android cancel listener; the Java.Lang.Object base lets Android hold
    /// and call this instance.
    /// </summary>
    internal class CancelDialogClass : Java.Lang.Object, IDialogInterfaceOnCancelListener
    {
        private Action cancelFunc;

        public CancelDialogClass(Action cancelFunc)
        {
            this.cancelFunc = cancelFunc;
        }

        public void OnCancel(IDialogInterface dialog)
        {
            cancelFunc();
        }
    }
}
