/*
 * Platform operations behind the loading overlay: show it, hide it, and switch it to a cancelable
 * dialog.
 */
using System;

namespace obtavia.mobile.Core.Alerts
{
    public interface IHUDNative
    {
        void ShowLoading(string message = "Please wait");
        void Hide();
        void ShowLoadingDialogWithCancel(Action cancelFunc);
    }
}
