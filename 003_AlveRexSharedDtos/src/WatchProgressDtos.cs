/*
 * Records for viewing progress: saved progress per content item, an update body with only position
 * and duration in seconds, and a display item for resuming.
 */
namespace AlveRex.Shared.Dtos;

public record WatchProgressDto(
    string ContentType,
    int ContentId,
    int PositionSeconds,
    int DurationSeconds,
    DateTime LastWatchedAt);

public record WatchProgressUpsertDto(
    int PositionSeconds,
    int DurationSeconds);

public record ContinueWatchingItemDto(
    string ContentType,
    int ContentId,
    string Title,
    string? ImageUrl,
    string? Subtitle,
    int PositionSeconds,
    int DurationSeconds);
