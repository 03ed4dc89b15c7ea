/*
 * Named item with a view count, keyed by a nullable channel id or match id.
 */
namespace AlveRex.Shared.Dtos;

public record MostWatchedItemDto(int? ChannelId, int? MatchId, string Name, int ViewCount);
