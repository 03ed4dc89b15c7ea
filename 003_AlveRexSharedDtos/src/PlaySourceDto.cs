namespace AlveRex.Shared.Dtos;

/// <summary>
/// One playable source of a play request, tried in list order. The last three members may be null.
/// </summary>
public record PlaySourceDto(
    string Name,
    string StreamUrl,
    string StreamType,
    PlaybackProfileDto Playback,
    int? SourceId,
    string? SubtitleUrl,
    string? DrmClearKeyJson);
