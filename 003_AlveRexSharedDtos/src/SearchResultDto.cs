/*
 * Holds channel results and match results as two separate lists in one record.
 */
namespace AlveRex.Shared.Dtos;

public record SearchResultDto(List<ChannelDto> Channels, List<MatchDto> Matches);
