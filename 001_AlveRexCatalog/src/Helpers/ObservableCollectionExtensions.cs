using System.Collections.ObjectModel;

namespace AlveRex.Catalog.Helpers;

/// <summary>
/// ReplaceAll for the view models' lists: one Reset for a BulkObservableCollection, otherwise a
/// clear followed by the new items in order.
/// </summary>
public static class ObservableCollectionExtensions
{
    public static void ReplaceAll<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
    {
        if (collection is BulkObservableCollection<T> bulk)
        {
            bulk.ReplaceRange(items);
            return;
        }
        collection.Clear();
        foreach (var item in items) collection.Add(item);
    }
}
