namespace AlveRex.Player.Views;

/// <summary>
/// A banner ad slot; BannerAdViewHandler loads the AdMob banner for AdUnitId. An empty id shows nothing.
/// </summary>
public class BannerAdView : View
{
    public static readonly BindableProperty AdUnitIdProperty =
        BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(BannerAdView), string.Empty);

    public string AdUnitId
    {
        get => (string)GetValue(AdUnitIdProperty);
        set => SetValue(AdUnitIdProperty, value);
    }
}
