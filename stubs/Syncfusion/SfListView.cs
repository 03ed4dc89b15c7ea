// Stands in for Syncfusion.Maui.ListView.SfListView (Syncfusion.Maui.ListView package): a
// CollectionView that takes the members the app sets and groups by DataSource.GroupDescriptors.
using System.Collections;
using System.Collections.Specialized;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.ListView.Helpers;

namespace Syncfusion.Maui.ListView;

/// <summary>
/// Its own ItemsSource hides CollectionView's: the list shows that source as it is, or, once a group
/// descriptor is set, as groups with the key as header, following the source's changes.
/// </summary>
public class SfListView : CollectionView
{
    public static new readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
        typeof(IEnumerable), typeof(SfListView), propertyChanged: (b, o, n) => ((SfListView)b).OnSourceChanged(o, n));

    public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), -1d);

    public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness));

    public static readonly BindableProperty AllowSwipingProperty = BindableProperty.Create(nameof(AllowSwiping), typeof(bool), typeof(SfListView), false);

    public static readonly BindableProperty SelectionGestureProperty = BindableProperty.Create(nameof(SelectionGesture), typeof(TouchGesture), typeof(SfListView), TouchGesture.Tap);

    public new IEnumerable? ItemsSource { get => (IEnumerable?)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
    public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
    public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
    public TouchGesture SelectionGesture { get => (TouchGesture)GetValue(SelectionGestureProperty); set => SetValue(SelectionGestureProperty, value); }

    public Syncfusion.Maui.DataSource.DataSource DataSource { get; } = new();

    public SfListView()
    {
        DataSource.Changed += (_, _) => Refresh();
        GroupHeaderTemplate = new DataTemplate(() =>
        {
            var header = new Label { FontAttributes = FontAttributes.Bold, Padding = new Thickness(8, 6) };
            header.SetBinding(Label.TextProperty, "Key");
            return header;
        });
    }

    private void OnSourceChanged(object? oldValue, object? newValue)
    {
        if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnSourceCollectionChanged;
        if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnSourceCollectionChanged;
        Refresh();
    }

    private void OnSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Ungrouped, CollectionView follows the source itself.
        if (IsGrouped) Refresh();
    }

    /// <summary>Shows the source as it is, or grouped by the first group descriptor.</summary>
    private void Refresh()
    {
        var source = ItemsSource;
        var descriptor = DataSource.GroupDescriptors.FirstOrDefault();
        IsGrouped = descriptor is not null && source is not null;
        base.ItemsSource = IsGrouped ? Grouping.Group(source!, descriptor!) : source;
    }
}
