namespace AlveRex.Shared.Dtos;

/// <summary>
/// A goal of a match as the match detail page lists it; PlayerId opens the scorer's page.
/// (Catalog only, in the namespace the match detail page imports.)
/// </summary>
public record MatchGoalDto(int PlayerId, string PlayerName, int Minute, string Team, bool IsOwnGoal = false, bool IsPenalty = false);
