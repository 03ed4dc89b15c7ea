namespace AlveRex.Shared.Dtos;

/// <summary>
/// The match detail page's data: the two teams and score, date, stadium, description, the goals
/// and both starting lineups (A is the home side). (Catalog only, in the namespace the match
/// detail page imports.)
/// </summary>
public record MatchDetailDto(
    int MatchId,
    string TeamNameA,
    string TeamNameB,
    int? ScoreTeamA,
    int? ScoreTeamB,
    DateTime MatchDate,
    string? StadiumName,
    string? Description,
    List<MatchGoalDto> Goals,
    List<MatchLineupPlayerDto> LineupTeamA,
    List<MatchLineupPlayerDto> LineupTeamB);
