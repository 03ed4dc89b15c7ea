using System.Globalization;

namespace AlveRex.Catalog.Views;

/// <summary>
/// A watched item (true) is dimmed to 0.55 opacity; anything else shows at full opacity.
/// </summary>
public class WatchedOpacityConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is true ? 0.55 : 1.0;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
