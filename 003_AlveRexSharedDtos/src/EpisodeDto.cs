/*
 * Immutable episode record linked to a series by SeriesId; Sources defaults to null when not
 * supplied.
 */
namespace AlveRex.Shared.Dtos;

public record EpisodeDto(
    int Id,
    int SeriesId,
    int SeasonNumber,
    int EpisodeNumber,
    string Title,
    string ThumbnailUrl,
    int? DurationMinutes,
    int Order,
    List<EpisodeSourceDto>? Sources = null);
