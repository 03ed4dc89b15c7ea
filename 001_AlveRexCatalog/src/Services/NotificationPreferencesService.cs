namespace AlveRex.Catalog.Services;

/// <summary>
/// The user's notification choices, kept in Preferences: the master switch, general news, social
/// lives, the match mode with start/end alerts, and the teams picked for SelectedTeams mode.
/// </summary>
public class NotificationPreferencesService
{
    private const string TeamsKey = "notif_selected_teams";

    public bool AllNotificationsEnabled => Preferences.Default.Get("notif_all", true);
    public bool GeneralNotificationsEnabled => Preferences.Default.Get("notif_general", true);
    public bool SocialLiveNotificationsEnabled => Preferences.Default.Get("notif_social_live", true);
    public MatchNotificationMode MatchMode =>
        (MatchNotificationMode)Preferences.Default.Get("notif_match_mode", (int)MatchNotificationMode.AllMatches);
    public bool MatchStartEnabled => Preferences.Default.Get("notif_match_start", true);
    public bool MatchEndEnabled => Preferences.Default.Get("notif_match_end", true);

    /// <summary>Ids of the picked teams, stored as "1,5,9".</summary>
    public IReadOnlyList<int> SelectedTeamIds => Preferences.Default.Get(TeamsKey, "")
        .Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

    public Task SetAllNotificationsEnabledAsync(bool value) => Save("notif_all", value);
    public Task SetGeneralNotificationsEnabledAsync(bool value) => Save("notif_general", value);
    public Task SetSocialLiveNotificationsEnabledAsync(bool value) => Save("notif_social_live", value);
    public Task SetMatchModeAsync(MatchNotificationMode value) { Preferences.Default.Set("notif_match_mode", (int)value); return Task.CompletedTask; }
    public Task SetMatchStartEnabledAsync(bool value) => Save("notif_match_start", value);
    public Task SetMatchEndEnabledAsync(bool value) => Save("notif_match_end", value);

    /// <summary>The team picker's choice.</summary>
    public Task SetSelectedTeamIdsAsync(IEnumerable<int> teamIds)
    {
        Preferences.Default.Set(TeamsKey, string.Join(",", teamIds.Distinct()));
        return Task.CompletedTask;
    }

    private static Task Save(string key, bool value)
    {
        Preferences.Default.Set(key, value);
        return Task.CompletedTask;
    }
}
