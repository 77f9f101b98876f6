// Stand-in for the phone's UI thread: one loop that runs posted work in order, as Android's main looper does.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace StandIn;

/// <summary>
/// The main thread. It is MAUI's dispatcher and the SynchronizationContext of the thread that runs it, so
/// awaited work in the app comes back to it. Exceptions that escape posted work end the app, as on a phone.
/// </summary>
public sealed class DeviceLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    Thread? thread;
    long lastWorkTicks = DateTime.UtcNow.Ticks;
    int busy;

    /// <summary>Runs after a batch of work, when the queue is empty (the frame: layout and appearing).</summary>
    public Action? OnFrame { get; set; }

    public Exception? Crash { get; private set; }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public IDispatcher? GetForCurrentThread() => this;

    /// <summary>Posted work counts as busy from here until it has run, so idle is never seen in between.</summary>
    public bool Dispatch(Action action)
    {
        Begin();
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LoopTimer(this);

    public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (!IsDispatchRequired)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        Dispatch(() => { try { d(state); } finally { done.Set(); } });
        done.Wait();
    }

    /// <summary>Marks work in flight off the loop (a network request) so that idle waits for it.</summary>
    public void Begin() => Interlocked.Increment(ref busy);

    public void End()
    {
        Interlocked.Decrement(ref busy);
        Interlocked.Exchange(ref lastWorkTicks, DateTime.UtcNow.Ticks);
    }

    /// <summary>Runs the loop on the calling thread until Quit.</summary>
    public void Run()
    {
        thread = Thread.CurrentThread;
        SetSynchronizationContext(this);
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try
            {
                action();
                if (queue.Count == 0)
                    OnFrame?.Invoke();
            }
            catch (Exception e)
            {
                Crash = e;
                DeviceHost.Report("app crashed: " + e);
            }
            End();
        }
    }

    public void Quit() => queue.CompleteAdding();

    /// <summary>
    /// Blocks a thread other than the loop until nothing has run for quietMilliseconds, or at most
    /// maxSeconds (a long page load is still going then).
    /// </summary>
    public void WaitIdle(int quietMilliseconds = 300, int maxSeconds = 4)
    {
        var until = DateTime.UtcNow.AddSeconds(maxSeconds);
        while ((queue.Count > 0 || Volatile.Read(ref busy) > 0
                || DateTime.UtcNow.Ticks - Interlocked.Read(ref lastWorkTicks) < TimeSpan.FromMilliseconds(quietMilliseconds).Ticks)
               && DateTime.UtcNow < until)
            Thread.Sleep(20);
    }

    /// <summary>Runs work on the loop and waits for its result.</summary>
    public T Invoke<T>(Func<T> work)
    {
        T result = default!;
        Send(_ => result = work(), null);
        return result;
    }

    sealed class LoopTimer : IDispatcherTimer
    {
        readonly DeviceLoop loop;
        Timer? timer;

        public LoopTimer(DeviceLoop loop) => this.loop = loop;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer is not null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            var period = IsRepeating ? Interval : Timeout.InfiniteTimeSpan;
            timer = new Timer(_ => loop.Dispatch(fire), null, Interval, period);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        void fire()
        {
            if (timer is null)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
