/*
 * Immutable positional record describing one archived match, including its Id, an optional sources
 * list and a language defaulting to English.
 */
using System;
using System.Collections.Generic;

namespace AlveRex.Shared.Dtos;

public record ArchiveMatchDto(
    int Id,
    string HomeTeam,
    string AwayTeam,
    string HomeTeamLogo,
    string AwayTeamLogo,
    string Competition,
    string PosterUrl,
    DateTime MatchDate,
    int Order,
    bool IsActive,
    List<ArchiveMatchSourceDto>? Sources = null,
    string Language = "English",
    string? Source = null
);
