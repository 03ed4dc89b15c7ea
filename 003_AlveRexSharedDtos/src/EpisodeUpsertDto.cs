/*
 * Episode fields without Id, SeriesId or Sources; DurationMinutes may be null.
 */
namespace AlveRex.Shared.Dtos;

public record EpisodeUpsertDto(
    int SeasonNumber,
    int EpisodeNumber,
    string Title,
    string ThumbnailUrl,
    int? DurationMinutes,
    int Order);
