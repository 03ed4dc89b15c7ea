/*
 * Id and name of a standings group, with a logo URL that may be null.
 */
namespace AlveRex.Shared.Dtos;

public record StandingsGroupSummaryDto(int Id, string Name, string? LogoUrl);
