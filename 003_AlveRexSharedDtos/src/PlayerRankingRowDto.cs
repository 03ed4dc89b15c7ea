/*
 * One player's ranking entry: team, photo, integer value and an order position.
 */
namespace AlveRex.Shared.Dtos;

public record PlayerRankingRowDto(int Id, string PlayerName, string TeamName, string PhotoUrl, int Value, int Order);
