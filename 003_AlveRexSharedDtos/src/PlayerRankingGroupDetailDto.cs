/*
 * Immutable ranking group with its name, value label, logo URL and list of rows.
 */
namespace AlveRex.Shared.Dtos;

public record PlayerRankingGroupDetailDto(
    int Id,
    string Name,
    string ValueLabel,
    string LogoUrl,
    List<PlayerRankingRowDto> Rows);
