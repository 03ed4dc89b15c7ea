using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace AlveRex.Catalog.Helpers;

/// <summary>
/// An ObservableCollection that can swap all its items at once and tell the view with a single
/// Reset, so a long list is not laid out again for every added item.
/// </summary>
public class BulkObservableCollection<T> : ObservableCollection<T>
{
    /// <summary>Replaces every item, then raises one Count, one indexer and one Reset notification.</summary>
    public void ReplaceRange(IEnumerable<T> items)
    {
        CheckReentrancy();
        Items.Clear();
        foreach (var item in items) Items.Add(item);
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
