// Stands in for the grouping helpers of Syncfusion.Maui.ListView.Helpers (Syncfusion.Maui.ListView
// package): splits a list's items into groups by its descriptors.
using System.Collections;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.DataSource.Extensions;

namespace Syncfusion.Maui.ListView.Helpers;

/// <summary>
/// Groups by the first descriptor, keys in order of first appearance (nested descriptors are not
/// used by the app).
/// </summary>
public static class Grouping
{
    public static List<GroupResult> Group(IEnumerable source, GroupDescriptor descriptor) =>
        source.Cast<object>()
            .GroupBy(descriptor.KeyOf)
            .Select(g => new GroupResult(g.Key, g))
            .ToList();
}
