// Stands in for Android.Views.Window: the activity's decor view (1920x1080), window flags, edge-to-edge fitting and
// the insets controller, plus the view holding focus.
using Android.Content;

namespace Android.Views;

/// <summary>The top-level window of an activity.</summary>
public class Window
{
    internal Window(Context context)
    {
        var decor = new DecorViewGroup(context, this);
        decor.Layout(0, 0, 1920, 1080);
        DecorView = decor;
    }

    public View DecorView { get; }
    public View? CurrentFocus { get; internal set; }
    /// <summary>Stand-in readout of the flags set through AddFlags/ClearFlags (WindowManager.LayoutParams.Flags).</summary>
    public WindowManagerFlags Flags { get; private set; }
    /// <summary>Stand-in readout of SetDecorFitsSystemWindows.</summary>
    public bool DecorFitsSystemWindows { get; private set; } = true;
    public IWindowInsetsController? InsetsController { get; } = new WindowInsetsController();

    public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) => DecorFitsSystemWindows = decorFitsSystemWindows;

    private sealed class DecorViewGroup(Context context, Window window) : ViewGroup(context)
    {
        internal override Window? AttachedWindow => window;
    }
}
