/*
 * Positional records that carry summaries, news items and notification requests as plain immutable
 * data with value equality.
 */
namespace AlveRex.Shared.Dtos;

/// <summary>
/// Attribution and MatchId may be omitted by callers and then default to null.
/// </summary>
public record SummaryDto(int Id, string Title, string ImageUrl, string LeagueLabel, string VideoUrl, int Order, bool IsActive, string Attribution = null, int? MatchId = null);

public record NewsSummaryDto(int Id, string Title, string Subtitle, string ImageUrl, int Order);
public record NewsDetailDto(int Id, string Title, string Subtitle, string ImageUrl, string Body);
public record SendNotificationDto(string Title, string Body, string Topic);
