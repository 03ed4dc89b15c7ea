using System.Globalization;

namespace AlveRex.Catalog.Views;

/// <summary>
/// A progress fraction (0–1, clamped) times the full width given as the converter parameter
/// (e.g. '347'), giving the width of the filled part of a progress bar.
/// </summary>
public class ProgressWidthConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var fraction = value is double d ? Math.Clamp(d, 0, 1) : 0;
        var full = double.TryParse(parameter?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var w) ? w : 0;
        return fraction * full;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
