namespace AlveRex.Shared.Dtos;

/// <summary>
/// Request headers a source needs to play. Every member is optional; the player copies the profile
/// with `with` when a resolver supplies its own headers.
/// </summary>
public record PlaybackProfileDto(
    string? UserAgent = null,
    string? Referer = null,
    string? Origin = null,
    string? CustomHeadersJson = null);
