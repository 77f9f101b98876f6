/*
 * Drives a loading overlay through the native HUD and pairs it with a cancellation token that
 * callers pass to their work. ShowLoading reuses or creates one token source, shows the overlay
 * and arms a timer. If the overlay is still up when the timer fires, the native layer turns it
 * into a cancelable dialog whose cancel signals the token. Hide closes the overlay and drops the
 * timer and source without cancelling, so the next ShowLoading starts with a fresh token. All
 * callers share one flag and one source, so any Hide ends the overlay for every caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using obtavia.mobile.Core.TimeoutRelated;

namespace obtavia.mobile.Core.Alerts
{
    public class HUD : IHUD
    {
        private bool isShowing = false;
        private DeviceTimer? timer;
        private readonly IHUDNative hudNative;

        /// <summary>
        /// Null while no overlay is in progress; getOrCreateToken sets it lazily.
        /// </summary>
        private CancellationTokenSource? cancellationTokenSource { get; set; }

        public HUD(IHUDNative hudNative)
        {
            this.hudNative = hudNative ?? throw new ArgumentNullException(nameof(hudNative));
        }

        private CancellationToken getOrCreateToken()
        {
            if (cancellationTokenSource is not null)
            {
                return cancellationTokenSource.Token;
            }

            cancellationTokenSource = new CancellationTokenSource();
            return cancellationTokenSource.Token;
        }

        /// <summary>
        /// Called only from the dialog's cancel callback. It cancels first so registered callbacks
        /// run, then clears the timer and source.
        /// </summary>
        private void cancelToken()
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }

            clearToken();
        }

        private void clearToken()
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }

            cancellationTokenSource = null;
        }

        public async Task ShowLoadingScopedAsync(
            Func<CancellationToken, Task> action,
            string message = "Please wait",
            int showCancelTimeout = 10)
        {
            // Hide runs even if action throws; showCancelTimeout is in seconds, so the default 10
            // means ten seconds.
            var token = ShowLoading(message, showCancelTimeout);
            try
            {
                await action(token);
            }
            finally
            {
                Hide();
            }
        }

        public CancellationToken ShowLoading(string message = "Please wait", int showCancelTimeout = 10)
        {
            var token = getOrCreateToken();

            // A second ShowLoading while the overlay is showing returns the same token and leaves
            // the running timer alone.
            if (isShowing)
            {
                return token;
            }

            hudNative.ShowLoading(message);
            isShowing = true;

            if (timer != null)
            {
                timer.Stop();
            }

            timer = new DeviceTimer(TimeSpan.FromSeconds(showCancelTimeout), () =>
            {
                // Hide may already have run before the timer fires; this check then skips offering
                // cancel.
                if (!isShowing)
                {
                    return;
                }

                hudNative.ShowLoadingDialogWithCancel(() =>
                {
                    isShowing = false;
                    cancelToken();
                });
            }, false);

            MainThread.BeginInvokeOnMainThread(() =>
            {
                timer.Start();
            });

            return token;
        }

        public void Hide()
        {
            hudNative.Hide();
            isShowing = false;
            clearToken();
        }

        public void RegisterOnCancel(Action onCancel)
        {
            // Does nothing when no overlay is in progress. Otherwise the callback runs if the user
            // cancels the dialog.
            if(cancellationTokenSource == null)
            {
                return;
            }

            cancellationTokenSource.Token.Register(onCancel);
        }
    }
}
