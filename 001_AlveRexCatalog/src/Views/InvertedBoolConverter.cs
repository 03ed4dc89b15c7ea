using System.Globalization;

namespace AlveRex.Catalog.Views;

/// <summary>
/// true ↔ false, both ways; a non-bool value counts as false.
/// </summary>
public class InvertedBoolConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not true;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not true;
}
