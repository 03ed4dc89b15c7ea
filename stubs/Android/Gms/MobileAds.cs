// Stands in for Android.Gms.Ads.MobileAds: initializes the ads SDK (the stand-in serves no ads: every load is "No fill").
using Android.Content;

namespace Android.Gms.Ads;

/// <summary>The Google Mobile Ads SDK entry point.</summary>
public static class MobileAds
{
    public static bool IsInitialized { get; private set; }

    public static void Initialize(Context? context) => IsInitialized = true;
}
