/*
 * Binding converter that yields true for any non-null value and false for null; converting back
 * throws NotSupportedException.
 */
using System.Globalization;
using Microsoft.Maui.Controls;

namespace AlveRex.Player.Views;

public class IsNotNullConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value != null;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
