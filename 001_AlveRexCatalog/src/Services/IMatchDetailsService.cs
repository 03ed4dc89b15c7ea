using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog;

/// <summary>
/// The match detail page's data for one match (teams, score, date, stadium, goals, lineups).
/// In the page's namespace, where MatchDetailPage finds it through MauiProgram.Services.
/// </summary>
public interface IMatchDetailsService
{
    /// <summary>The match, or null when the server has no such match.</summary>
    Task<MatchDetailDto?> GetDetailsAsync(int matchId);
}
