// Stands in for Android.Gms.Ads.AdView, AdSize, AdRequest(.Builder), AdListener, AdError and LoadAdError. No ad inventory is
// reachable here, so every load ends in OnAdFailedToLoad with error code 3 ("No fill").
using Android.Content;
using Android.OS;
using Microsoft.Maui.Dispatching;

namespace Android.Gms.Ads;

/// <summary>A banner ad slot.</summary>
public class AdView(Context? context) : Android.Views.ViewGroup(context)
{
    public string? AdUnitId { get; set; }
    public AdSize? AdSize { get; set; }
    public AdListener? AdListener { get; set; }

    public void LoadAd(AdRequest request)
    {
        var listener = AdListener;
        UiThread.Post(Dispatcher.GetForCurrentThread(), () => listener?.OnAdFailedToLoad(LoadAdError.NoFill));
    }

    public void Destroy() => AdListener = null;
}

public sealed class AdSize(int width, int height)
{
    public static readonly AdSize Banner = new(320, 50);
    public int Width { get; } = width;
    public int Height { get; } = height;
}

public sealed class AdRequest
{
    private AdRequest() { }

    public sealed class Builder
    {
        public AdRequest Build() => new();
    }
}

/// <summary>Ad events; every method has an empty default.</summary>
public abstract class AdListener
{
    public virtual void OnAdLoaded() { }
    public virtual void OnAdFailedToLoad(LoadAdError error) { }
}

public class AdError(int code, string message)
{
    public int Code { get; } = code;
    public string Message { get; } = message;
}

public sealed class LoadAdError(int code, string message) : AdError(code, message)
{
    public const int ErrorCodeNoFill = 3;
    internal static readonly LoadAdError NoFill = new(ErrorCodeNoFill, "No fill.");
}
