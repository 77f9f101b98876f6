/*
 * Shows platform alert dialogs on whatever page is the application's main page at call time. Each
 * call is marshalled onto the UI thread, so callers on background threads can use it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace obtavia.mobile.Core.Alerts
{
    public class Alerter : IAlerter
    {
        public async Task DisplayAlert(string title, string message, string cancel)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(title, message, cancel);
            });
        }

        /// <summary>
        /// Resolves to true when the accept button is chosen and false when cancel is chosen.
        /// </summary>
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                return await Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
            });
        }
    }
}
