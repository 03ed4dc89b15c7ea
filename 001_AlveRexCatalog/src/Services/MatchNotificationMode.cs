/*
 * Lists the three match-notification settings: off, selected teams only, or all matches.
 */
namespace AlveRex.Catalog.Services;

public enum MatchNotificationMode { Off, SelectedTeams, AllMatches }
