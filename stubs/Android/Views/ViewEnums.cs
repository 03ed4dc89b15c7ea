// Stands in for Android.Views.ViewStates, FocusSearchDirection, WindowManagerFlags, SystemUiFlags,
// StatusBarVisibility and WindowInsetsControllerBehavior.
namespace Android.Views;

public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

/// <summary>
/// Only two of the real window flags are declared.
/// </summary>
[Flags]
public enum WindowManagerFlags { KeepScreenOn = 0x80, Fullscreen = 0x400 }

[Flags]
public enum SystemUiFlags
{
    Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, LayoutStable = 0x100,
    LayoutHideNavigation = 0x200, LayoutFullscreen = 0x400, Immersive = 0x800, ImmersiveSticky = 0x1000
}

public enum StatusBarVisibility { Visible = 0, Hidden = 1 }

public enum WindowInsetsControllerBehavior { Default = 1, ShowTransientBarsBySwipe = 2 }
