using AlveRex.Player.Views;
using Android.Gms.Ads;
using Microsoft.Maui.Handlers;
using Log = Android.Util.Log;
using ViewStates = Android.Views.ViewStates;

namespace AlveRex.Player.Platforms.Android;

/// <summary>
/// Shows a BannerAdView as an AdMob banner of the view's ad unit. A banner that fails to load is collapsed, so the
/// slot takes no space.
/// </summary>
public class BannerAdViewHandler() : ViewHandler<BannerAdView, object>(ViewMapper)
{
    protected override object CreatePlatformView()
    {
        var adView = new AdView(Platform.CurrentActivity) { AdSize = AdSize.Banner, AdUnitId = VirtualView.AdUnitId };
        adView.AdListener = new CollapseOnFailure(adView);
        if (!string.IsNullOrWhiteSpace(adView.AdUnitId))
            adView.LoadAd(new AdRequest.Builder().Build());
        return adView;
    }

    protected override void DisconnectHandler(object platformView)
    {
        ((AdView)platformView).Destroy();
        base.DisconnectHandler(platformView);
    }

    private sealed class CollapseOnFailure(AdView adView) : AdListener
    {
        public override void OnAdFailedToLoad(LoadAdError error)
        {
            Log.Warn("BannerAd", $"{adView.AdUnitId}: {error.Code} {error.Message}");
            adView.Visibility = ViewStates.Gone;
        }
    }
}
