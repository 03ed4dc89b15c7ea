/*
 * Record of one view by a device; ChannelId and MatchId are both nullable.
 */
namespace AlveRex.Shared.Dtos;

public record LogViewDto(int? ChannelId, int? MatchId, string DeviceId);
