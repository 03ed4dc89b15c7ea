// Stands in for Syncfusion.Maui.DataSource.Extensions.GroupResult (Syncfusion.Maui.ListView package):
// one group of a grouped list.
namespace Syncfusion.Maui.DataSource.Extensions;

/// <summary>
/// The items that share one Key, in source order; the list shows Key as the group header.
/// </summary>
public class GroupResult : List<object>
{
    public object? Key { get; }

    public GroupResult(object? key, IEnumerable<object> items) : base(items) => Key = key;

    public override string ToString() => Key?.ToString() ?? "";
}
