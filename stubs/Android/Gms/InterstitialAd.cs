// Stands in for Android.Gms.Ads.Interstitial.InterstitialAd and InterstitialAdLoadCallback, and
// Android.Gms.Ads.FullScreenContentCallback. No ad inventory is reachable here: every load ends in OnAdFailedToLoad
// with error code 3 ("No fill"), so no interstitial is ever shown.
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.Maui.Dispatching;

namespace Android.Gms.Ads.Interstitial
{
    /// <summary>A full-screen ad, obtained only through Load.</summary>
    public sealed class InterstitialAd
    {
        private InterstitialAd() { }

        public FullScreenContentCallback? FullScreenContentCallback { get; set; }

        public static void Load(Context context, string adUnitId, AdRequest request, InterstitialAdLoadCallback callback)
            => UiThread.Post(Dispatcher.GetForCurrentThread(), () => callback.OnAdFailedToLoad(LoadAdError.NoFill));

        public void Show(Activity activity) => FullScreenContentCallback?.OnAdShowedFullScreenContent();
    }

    public abstract class InterstitialAdLoadCallback
    {
        public virtual void OnAdLoaded(InterstitialAd interstitialAd) { }
        public virtual void OnAdFailedToLoad(LoadAdError error) { }
    }
}

namespace Android.Gms.Ads
{
    /// <summary>Events of a full-screen ad; every method has an empty default.</summary>
    public abstract class FullScreenContentCallback
    {
        public virtual void OnAdShowedFullScreenContent() { }
        public virtual void OnAdDismissedFullScreenContent() { }
        public virtual void OnAdFailedToShowFullScreenContent(AdError error) { }
    }
}
