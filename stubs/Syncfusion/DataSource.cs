// Stands in for Syncfusion.Maui.DataSource.DataSource (Syncfusion.Maui.ListView package): the list's
// view of its items, here only its group descriptors.
using System.Collections.ObjectModel;

namespace Syncfusion.Maui.DataSource;

/// <summary>
/// Holds the group descriptors of one list; Changed is raised whenever they change so the list
/// regroups.
/// </summary>
public class DataSource
{
    public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new();

    public event EventHandler? Changed;

    public DataSource() => GroupDescriptors.CollectionChanged += (_, _) => Changed?.Invoke(this, EventArgs.Empty);
}
