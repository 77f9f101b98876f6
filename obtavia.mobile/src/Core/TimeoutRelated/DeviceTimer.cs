using Microsoft.Maui.Dispatching;

namespace obtavia.mobile.Core.TimeoutRelated;

/// <summary>
/// Runs an action after an interval, once or repeatedly, on the app dispatcher's timer.
/// </summary>
public class DeviceTimer
{
    private readonly IDispatcherTimer timer;

    public DeviceTimer(TimeSpan interval, Action action, bool repeat)
    {
        timer = Application.Current!.Dispatcher.CreateTimer();
        timer.Interval = interval;
        timer.IsRepeating = repeat;
        timer.Tick += (_, _) => action();
    }

    public void Start() => timer.Start();

    public void Stop() => timer.Stop();
}
