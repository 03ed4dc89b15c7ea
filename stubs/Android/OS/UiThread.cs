// Stand-in helper (no Android counterpart): runs callbacks on the thread that owns the MAUI dispatcher, the way the
// Android main looper runs posted callbacks.
using Microsoft.Maui.Dispatching;

namespace Android.OS;

internal static class UiThread
{
    internal static void Post(IDispatcher? dispatcher, Action action)
    {
        if (dispatcher is null || !dispatcher.IsDispatchRequired) action();
        else dispatcher.Dispatch(action);
    }

    internal static void PostDelayed(Action action, long delayMillis)
    {
        var dispatcher = Dispatcher.GetForCurrentThread();
        if (dispatcher != null) dispatcher.DispatchDelayed(TimeSpan.FromMilliseconds(delayMillis), action);
        else _ = Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => action());
    }
}
