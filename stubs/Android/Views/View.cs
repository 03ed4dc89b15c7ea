// Stands in for Android.Views.View: geometry, visibility, focus, click and posting to the UI thread.
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.Views;

/// <summary>A rectangle on screen inside its parent; shown when it and all its parents are visible in a window.</summary>
public class View(Context? context)
{
    public Context? Context { get; } = context;
    public ViewGroup? Parent { get; internal set; }
    public ViewStates Visibility { get; set; }
    public bool Focusable { get; set; }
    public bool FocusableInTouchMode { get; set; }
    public int Left { get; private set; }
    public int Top { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }
    public StatusBarVisibility SystemUiVisibility { get; set; }
    public event EventHandler? Click;

    internal virtual Window? AttachedWindow => Parent?.AttachedWindow;
    public bool IsFocused => AttachedWindow?.CurrentFocus == this;
    public bool IsShown => Visibility == ViewStates.Visible && (Parent?.IsShown ?? AttachedWindow != null);

    public void Layout(int l, int t, int r, int b) => (Left, Top, Width, Height) = (l, t, r - l, b - t);

    public virtual bool PerformClick()
    {
        if (Click is null) return false;
        Click(this, EventArgs.Empty);
        return true;
    }

    public bool RequestFocus()
    {
        if (!Focusable || !IsShown || AttachedWindow is not { } window) return false;
        window.CurrentFocus = this;
        return true;
    }

    /// <summary>The part of the view inside the window, in window coordinates; false when none is visible.</summary>
    public bool GetGlobalVisibleRect(Rect r)
    {
        int x = Left, y = Top;
        for (var p = Parent; p != null; p = p.Parent) { x += p.Left; y += p.Top; }
        r.Set(x, y, x + Width, y + Height);
        return IsShown && Width > 0 && Height > 0;
    }

    public virtual void AddFocusables(IList<View>? views, FocusSearchDirection direction)
    {
        if (views != null && Focusable && Visibility == ViewStates.Visible) views.Add(this);
    }

    public bool PostDelayed(Action action, long delayMillis)
    {
        UiThread.PostDelayed(action, delayMillis);
        return true;
    }
}
