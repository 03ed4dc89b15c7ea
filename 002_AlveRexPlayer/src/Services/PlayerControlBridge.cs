namespace AlveRex.Player.Services;

/// <summary>
/// Links MainActivity's keys and window features with the player page. The page assigns the player actions that
/// remote and media keys call; MainActivity assigns the window actions (fullscreen, orientation, picture-in-picture,
/// cast picker). An unassigned member means nobody handles it yet.
/// </summary>
public static class PlayerControlBridge
{
    public static Func<bool>? AreControlsVisible { get; set; }
    public static Action? TogglePlayPauseRequested { get; set; }
    public static Action? PlayRequested { get; set; }
    public static Action? PauseRequested { get; set; }
    public static Action? RewindRequested { get; set; }
    public static Action? FastForwardRequested { get; set; }
    public static Action? ToggleControlsRequested { get; set; }
    /// <summary>Returns true when the system bars are shown after the toggle.</summary>
    public static Func<bool>? ToggleFullscreenRequested { get; set; }
    /// <summary>Returns true when the screen has just switched to landscape.</summary>
    public static Func<bool>? ToggleOrientationRequested { get; set; }
    public static Action? EnterPipRequested { get; set; }
    public static Action? ShowCastPickerRequested { get; set; }
}
