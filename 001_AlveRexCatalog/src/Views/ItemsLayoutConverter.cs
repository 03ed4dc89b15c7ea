using System.Globalization;

namespace AlveRex.Catalog.Views;

/// <summary>
/// The section page's LayoutMode to a list layout: "poster" is a two-column grid, anything else a
/// vertical list.
/// </summary>
public class ItemsLayoutConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value as string == "poster"
            ? new GridItemsLayout(2, ItemsLayoutOrientation.Vertical) { HorizontalItemSpacing = 10, VerticalItemSpacing = 12 }
            : new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 8 };

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
