/*
 * Immutable records for a match lineup: the coach, lineup players with their per-match stats, and
 * injured players, with JSON attributes mapping snake_case names for position label and own goals.
 */
using System.Text.Json.Serialization;

namespace AlveRex.Shared.Dtos
{
    public record MatchCoachDto(
        string Name,
        string Image);

    /// <summary>
    /// Number is nullable, so a player without a shirt number deserializes to null, while Rating is
    /// carried as text rather than a number.
    /// </summary>
    public record MatchLineupPlayerDto(
        string Name,
        int? Number,
        string Image,
        [property: JsonPropertyName("position_label")] string PositionLabel,
        string Group,
        string Rating,
        bool Captain,
        int Goals,
        [property: JsonPropertyName("own_goals")] int OwnGoals,
        int Assists,
        int Yellow,
        int Red);

    public record MatchInjuredPlayerDto(
        string Name,
        string Position);
}
