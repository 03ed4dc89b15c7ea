// Stands in for Android.Views.ViewGroup and ViewGroup.LayoutParams.
using Android.Content;

namespace Android.Views;

/// <summary>A view holding child views; a child added with a size is laid out at the group's origin.</summary>
public class ViewGroup(Context? context) : View(context)
{
    private readonly List<View> _children = [];

    public int ChildCount => _children.Count;
    public View? GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

    public void AddView(View child) => AddView(child, null);

    public void AddView(View child, LayoutParams? @params)
    {
        // Re-parents a child that already has a parent; Android throws instead.
        child.Parent?._children.Remove(child);
        _children.Add(child);
        child.Parent = this;
        // Lays out at once; Android lays children out in a later pass.
        if (@params != null)
            child.Layout(0, 0, @params.Width == LayoutParams.MatchParent ? Width : Math.Max(0, @params.Width),
                @params.Height == LayoutParams.MatchParent ? Height : Math.Max(0, @params.Height));
    }

    public override void AddFocusables(IList<View>? views, FocusSearchDirection direction)
    {
        if (Visibility != ViewStates.Visible) return;
        base.AddFocusables(views, direction);
        foreach (var child in _children) child.AddFocusables(views, direction);
    }

    public class LayoutParams(int width, int height)
    {
        public const int MatchParent = -1;
        public const int WrapContent = -2;
        public int Width { get; set; } = width;
        public int Height { get; set; } = height;
    }
}
