/*
 * Record for creating or updating a movie source, including its playback profile.
 */
using AlveRex.Shared.Dtos;

namespace AlveRex.Shared.Dtos;

public record MovieSourceUpsertDto(
    string Label,
    string StreamUrl,
    string StreamType,
    string SubtitleUrl,
    int Order,
    bool IsActive,
    PlaybackProfileDto Playback);
