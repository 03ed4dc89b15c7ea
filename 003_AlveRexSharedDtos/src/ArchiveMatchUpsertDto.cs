/*
 * Carries archive match fields minus Id, Sources and Source; Language falls back to English.
 */
using System;

namespace AlveRex.Shared.Dtos;

public record ArchiveMatchUpsertDto(
    string HomeTeam,
    string AwayTeam,
    string HomeTeamLogo,
    string AwayTeamLogo,
    string Competition,
    string PosterUrl,
    DateTime MatchDate,
    int Order,
    bool IsActive,
    string Language = "English"
);
