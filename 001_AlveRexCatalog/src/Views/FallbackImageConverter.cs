using System.Globalization;

namespace AlveRex.Catalog.Views;

/// <summary>
/// An image URL, or the converter parameter (a fallback image) when the URL is blank; no
/// parameter gives no image.
/// </summary>
public class FallbackImageConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string url && !string.IsNullOrWhiteSpace(url) ? url : parameter as string;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
