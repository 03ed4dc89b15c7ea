/*
 * Immutable record for one identified stream of an archived match, including its playback profile.
 */
namespace AlveRex.Shared.Dtos;

public record ArchiveMatchSourceDto(
    int Id,
    string Part,
    string Label,
    string StreamUrl,
    string StreamType,
    int Order,
    bool IsActive,
    PlaybackProfileDto Playback);
