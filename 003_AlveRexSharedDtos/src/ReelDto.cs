/*
 * Video reel record; ThumbnailUrl is nullable, so consumers must handle a missing thumbnail.
 */
namespace AlveRex.Shared.Dtos;

public record ReelDto(
    int Id,
    string Title,
    string Subtitle,
    string VideoUrl,
    string? ThumbnailUrl,
    int Order);
