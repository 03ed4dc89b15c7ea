namespace AlveRex.Player.Services;

/// <summary>
/// Links the activity's back key and pause/resume with the player page, which assigns the actions. While
/// SuppressAutoPause is set, the activity's pause leaves playback running; whoever sets it clears it.
/// </summary>
public static class PlayerLifecycleBridge
{
    public static Action? BackRequested { get; set; }
    public static Action? PauseRequested { get; set; }
    public static Action? ResumeRequested { get; set; }
    public static bool SuppressAutoPause { get; set; }
}
