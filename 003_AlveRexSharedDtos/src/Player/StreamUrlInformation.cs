namespace AlveRex.Shared.Player;

/// <summary>
/// A playable stream address with the request headers it needs; a downloaded item is activated
/// into one of these before it is handed to the player.
/// </summary>
public record StreamUrlInformation(
    string Url,
    string StreamType = "auto",
    string? UserAgent = null,
    string? Referer = null,
    string? Origin = null);
