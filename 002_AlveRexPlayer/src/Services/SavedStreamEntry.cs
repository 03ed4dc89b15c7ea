namespace AlveRex.Player.Services;

/// <summary>
/// A link the user saved to play again; Id identifies it for removal.
/// </summary>
public class SavedStreamEntry
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Title { get; set; } = "";
    public string Url { get; set; } = "";
    public string? UserAgent { get; set; }
    public DateTime AddedAt { get; set; } = DateTime.UtcNow;
}
