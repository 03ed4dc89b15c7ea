namespace AlveRex.Player.Services;

/// <summary>
/// Where playback of one item stopped last time, kept on the device.
/// </summary>
public class LocalWatchHistoryEntry
{
    public string Key { get; set; } = "";
    public string Title { get; set; } = "";
    public string Url { get; set; } = "";
    public int PositionSeconds { get; set; }
    public int DurationSeconds { get; set; }
    public DateTime LastWatchedAt { get; set; }
}
