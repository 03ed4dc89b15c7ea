// Stands in for Syncfusion.Maui.DataSource.GroupDescriptor (Syncfusion.Maui.ListView package): how a
// list's items are grouped.
namespace Syncfusion.Maui.DataSource;

/// <summary>
/// Groups items by KeySelector's value when it is set, else by the value of the property named
/// PropertyName.
/// </summary>
public class GroupDescriptor
{
    public string PropertyName { get; set; } = "";

    public Func<object, object?>? KeySelector { get; set; }

    /// <summary>The group key of one item.</summary>
    public object? KeyOf(object item) =>
        KeySelector is not null ? KeySelector(item) : item?.GetType().GetProperty(PropertyName)?.GetValue(item);
}
