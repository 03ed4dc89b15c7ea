/*
 * Immutable records for movie data: a full read shape, and a smaller create-or-update input that
 * has no Id, sources or extra metadata.
 */
using System.Collections.Generic;

namespace AlveRex.Shared.Dtos;

/// <summary>
/// Trailing parameters default to null, so callers can leave them out positionally.
/// </summary>
public record MovieDto(
    int Id,
    string Title,
    string PosterUrl,
    string? Description,
    int? ReleaseYear,
    int? DurationMinutes,
    int CategoryId,
    int Order,
    bool IsActive,
    List<MovieSourceDto>? Sources = null,
    string? SubCategory = null,
    double? Rating = null,
    string? Genres = null,
    List<string>? Cast = null,
    string? TrailerUrl = null,
    string? ImdbId = null);

/// <summary>
/// Carries no Id; SubCategory is optional and defaults to null.
/// </summary>
public record MovieUpsertDto(
    string Title,
    string PosterUrl,
    string? Description,
    int? ReleaseYear,
    int? DurationMinutes,
    int CategoryId,
    int Order,
    bool IsActive,
    string? SubCategory = null);
