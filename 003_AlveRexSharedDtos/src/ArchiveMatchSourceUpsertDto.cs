/*
 * Carries the same stream fields as ArchiveMatchSourceDto, but without an Id.
 */
namespace AlveRex.Shared.Dtos;

public record ArchiveMatchSourceUpsertDto(
    string Part,
    string Label,
    string StreamUrl,
    string StreamType,
    int Order,
    bool IsActive,
    PlaybackProfileDto Playback);
