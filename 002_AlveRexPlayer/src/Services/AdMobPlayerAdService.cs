/*
 * Keeps at most one loaded interstitial per unit code in _ready. PreloadAsync fills that slot.
 * ShowPreRollAsync either takes the preloaded ad out or loads one on demand, shows it on the UI
 * thread, and waits until the ad is dismissed, fails to show or the token is cancelled. Both
 * loading and showing turn SDK callbacks into TaskCompletionSource results.
 */
using System.Collections.Concurrent;
using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;

namespace AlveRex.Player.Services;

/// <summary>
/// AdMob interstitials as pre-rolls. A preloaded ad is kept per unit and used once; without one,
/// showing loads first. Loads and shows run on the UI thread against the current Activity.
/// </summary>
public class AdMobPlayerAdService : IPlayerAdService
{
    /// <summary>
    /// A load whose callback does not arrive within 10 seconds counts as no ad.
    /// </summary>
    private static readonly TimeSpan LoadTimeout = TimeSpan.FromSeconds(10);
    private readonly ConcurrentDictionary<string, InterstitialAd> _ready = new();

    public async Task PreloadAsync(string unitCode)
    {
        if (_ready.ContainsKey(unitCode)) return;
        if (await LoadAsync(unitCode) is { } ad) _ready[unitCode] = ad;
    }

    public async Task<bool> ShowPreRollAsync(string unitCode, CancellationToken ct = default)
    {
        // TryRemove takes the preloaded ad out before showing it, so the same ad is never shown
        // twice. Without a preloaded ad this waits for a fresh load.
        var ad = _ready.TryRemove(unitCode, out var preloaded) ? preloaded : await LoadAsync(unitCode);
        var activity = Platform.CurrentActivity;
        if (ad == null || activity == null || ct.IsCancellationRequested) return false;
        // RunContinuationsAsynchronously keeps the awaiting code from running inline inside the ad
        // SDK's callback.
        var shown = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        ad.FullScreenContentCallback = new ShowCallback(shown);
        OnUiThread(() => ad.Show(activity));
        // Cancellation only completes the wait with false. The registration is disposed once a
        // result is in.
        using (ct.Register(() => shown.TrySetResult(false)))
            return await shown.Task;
    }

    private static async Task<InterstitialAd?> LoadAsync(string unitCode)
    {
        var activity = Platform.CurrentActivity;
        if (activity == null) return null;
        var loaded = new TaskCompletionSource<InterstitialAd?>(TaskCreationOptions.RunContinuationsAsynchronously);
        OnUiThread(() => InterstitialAd.Load(activity, unitCode, new AdRequest.Builder().Build(), new LoadCallback(loaded)));
        // After a timeout, a late callback still completes the source, but nothing awaits it any
        // more and that ad is dropped.
        try { return await loaded.Task.WaitAsync(LoadTimeout); }
        catch (TimeoutException) { return null; }
    }

    private static void OnUiThread(Action action)
    {
        // Without an application dispatcher, the action runs inline on the caller's thread.
        if (Application.Current?.Dispatcher is { } dispatcher) dispatcher.Dispatch(action);
        else action();
    }

    private sealed class LoadCallback(TaskCompletionSource<InterstitialAd?> loaded) : InterstitialAdLoadCallback
    {
        public override void OnAdLoaded(InterstitialAd ad) => loaded.TrySetResult(ad);

        public override void OnAdFailedToLoad(LoadAdError error)
        {
            System.Diagnostics.Debug.WriteLine($"[AdMob] no ad: {error.Code} {error.Message}");
            loaded.TrySetResult(null);
        }
    }

    private sealed class ShowCallback(TaskCompletionSource<bool> shown) : FullScreenContentCallback
    {
        /// <summary>
        /// True means the ad was shown and then closed. A failure to show reports false.
        /// </summary>
        public override void OnAdDismissedFullScreenContent() => shown.TrySetResult(true);

        public override void OnAdFailedToShowFullScreenContent(AdError error) => shown.TrySetResult(false);
    }
}
