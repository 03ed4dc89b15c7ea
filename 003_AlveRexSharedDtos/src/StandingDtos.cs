/*
 * Immutable records describing a standings group and its team rows, each row holding appearance
 * counts, results, goal tallies and points as plain integers.
 */
namespace AlveRex.Shared.Dtos;

public record StandingsRowDto(
    int  Id,
    string TeamName,
    string? TeamLogoUrl,
    int  Played,
    int  HomePlayed,
    int  AwayPlayed,
    int  Won,
    int  Drawn,
    int  Lost,
    int  GoalsFor,
    int  GoalsAgainst,
    int  GoalDifference,
    int  Points,
    int  Order);

public record StandingsGroupDetailDto(
    int  Id,
    string Name,
    string? LogoUrl,
    List<StandingsRowDto> Rows);
