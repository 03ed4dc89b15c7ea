/*
 * Immutable records carrying series and episode-source data; each read shape has an Id, while its
 * upsert counterpart omits it.
 */
using System.Collections.Generic;

namespace AlveRex.Shared.Dtos;
/// <summary>
/// Parameters after IsActive default to null, so callers may leave them out.
/// </summary>
public record SeriesDto(
    int Id,
    string Title,
    string PosterUrl,
    string Description,
    int CategoryId,
    int Order,
    bool IsActive,
    string? SubCategory = null,
    double? Rating = null,
    string? Genres = null,
    List<string>? Cast = null,
    string? TrailerUrl = null,
    string? ImdbId = null);

/// <summary>
/// Has no Id and none of SeriesDto's Rating, Genres, Cast, TrailerUrl or ImdbId.
/// </summary>
public record SeriesUpsertDto(
    string Title,
    string PosterUrl,
    string Description,
    int CategoryId,
    int Order,
    bool IsActive,
    string? SubCategory = null);

// Her episode için kaynak (player)
public record EpisodeSourceDto(
    int Id,
    string Label,
    string StreamUrl,
    string StreamType,
    string? SubtitleUrl,
    int Order,
    bool IsActive,
    PlaybackProfileDto Playback);

/// <summary>
/// SubtitleUrl is nullable but has no default, so it must still be passed.
/// </summary>
public record EpisodeSourceUpsertDto(
    string Label,
    string StreamUrl,
    string StreamType,
    string? SubtitleUrl,
    int Order,
    bool IsActive,
    PlaybackProfileDto Playback);
