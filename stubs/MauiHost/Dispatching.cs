// Stand-in for the platform's UI dispatcher: there is no UI thread on this machine, so work runs
// where it is dispatched and timers tick on the thread pool.
using Microsoft.Maui.Dispatching;

namespace AlveRex.MauiHost;

public sealed class InlineDispatcher : IDispatcher
{
    public bool IsDispatchRequired => false;
    public bool Dispatch(Action action) { action(); return true; }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => action());
        return true;
    }

    public IDispatcherTimer CreateTimer() => new PoolTimer();
}

public sealed class PoolTimer : IDispatcherTimer
{
    private Timer? _timer;
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => _timer != null;
    public event EventHandler? Tick;

    public void Start()
    {
        Stop();
        _timer = new Timer(_ =>
        {
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop() { _timer?.Dispose(); _timer = null; }
}

public sealed class InlineDispatcherProvider : IDispatcherProvider
{
    private static readonly InlineDispatcher Shared = new();
    public IDispatcher? GetForCurrentThread() => Shared;
}
