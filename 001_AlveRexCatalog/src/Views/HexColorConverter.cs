using System.Globalization;

namespace AlveRex.Catalog.Views;

/// <summary>
/// A hex text ("#RGB", "#RRGGBB", "#AARRGGBB") to its Color; blank or invalid text gives
/// Transparent.
/// </summary>
public class HexColorConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string hex && Color.TryParse(hex.Trim(), out var color) ? color : Colors.Transparent;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is Color c ? c.ToArgbHex(true) : "";
}
