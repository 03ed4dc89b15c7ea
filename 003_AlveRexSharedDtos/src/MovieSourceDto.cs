/*
 * Record describing one playable movie stream with optional subtitles, ordering, an active flag
 * and playback settings.
 */
namespace AlveRex.Shared.Dtos
{
    public record MovieSourceDto(
        int          Id,
        string       Label,
        string       StreamUrl,
        string       StreamType,
        string?      SubtitleUrl,
        int          Order,
        bool         IsActive,
        PlaybackProfileDto Playback
    );
}
