namespace AlveRex.Catalog.Views;

/// <summary>
/// An image loaded from Url through MAUI's download cache (kept 7 days); a blank Url shows
/// nothing.
/// </summary>
public class CachedImage : Image
{
    public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(CachedImage),
        propertyChanged: (b, _, n) => ((CachedImage)b).Source = Uri.TryCreate(n as string, UriKind.Absolute, out var uri)
            ? new UriImageSource { Uri = uri, CachingEnabled = true, CacheValidity = TimeSpan.FromDays(7) }
            : null);

    public string? Url { get => (string?)GetValue(UrlProperty); set => SetValue(UrlProperty, value); }
}
