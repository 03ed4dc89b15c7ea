// Stands in for Syncfusion.Maui.ListView.TouchGesture (Syncfusion.Maui.ListView package): which
// gesture selects an item.
namespace Syncfusion.Maui.ListView;

public enum TouchGesture
{
    Tap,
    DoubleTap,
    LongPress
}
