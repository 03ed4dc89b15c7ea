/*
 * Immutable records shape a match's lineups and event timeline for JSON exchange: the response
 * nests optional home and away sides, each listing starting, substitute and injured players,
 * beside a list of events.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace AlveRex.Shared.Dtos
{
    public record MatchLineupSideDto(
        string? Formation,
        MatchCoachDto? Coach,
        List<MatchLineupPlayerDto> Starting,
        List<MatchLineupPlayerDto> Substitutes,
        List<MatchInjuredPlayerDto> Injured
    );

    public record MatchLineupDto(MatchLineupSideDto? Home, MatchLineupSideDto? Away);

    /// <summary>
    /// Only PlayerImage has a fixed JSON name, player_image; the other properties follow the
    /// serializer's naming settings.
    /// </summary>
    public record MatchEventDto(
        int? Minute,
        string? Type,
        string? Team,
        string? Player,
        string? Player2,
        [property: JsonPropertyName("player_image")]
        string? PlayerImage
    );

    public record MatchEventsDto(
        Dictionary<string, string>? Info,
        List<MatchEventDto> Events
    );

    public record MatchDetailsResponseDto(
        int MatchId,
        MatchLineupDto? Lineup,
        MatchEventsDto? Details,
        DateTime? SyncedAt
    );
}
