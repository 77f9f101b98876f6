/*
 * Contract for the loading overlay: show it and get a cancellation token, hide it, wrap async work
 * between the two, and attach a cancel callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace obtavia.mobile.Core.Alerts
{
    public interface IHUD
    {
        void Hide();
        CancellationToken ShowLoading(string message = "Please wait", int showCancelTimeout = 10);
        Task ShowLoadingScopedAsync(
            Func<CancellationToken, Task> action,
            string message = "Please wait",
            int showCancelTimeout = 10);
        void RegisterOnCancel(Action onCancel);
    }
}
