using AlveRex.Catalog.Services;
using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// The match detail page's tabs: lineups (home or away side), events and info, from the match's
/// MatchDetailsResponseDto; Match holds the two team names, Clock the match's live clock.
/// </summary>
public partial class MatchDetailViewModel : ObservableObject
{
    private readonly ApiService _api;
    private readonly IMatchDetailsService _matches;
    private MatchLineupDto? _lineup;

    [ObservableProperty] private MatchSidesVm? match;
    [ObservableProperty] private MatchEventsDto? details;
    [ObservableProperty] private LiveMatchClock? clock;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLineupTab), nameof(IsEventsTab), nameof(IsInfoTab))]
    private string selectedTab = "Lineup";

    /// <summary>"Home" or "Away", exactly as the page's side buttons pass it.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SelectedSideLineup), nameof(SelectedSideTeamName))]
    private string selectedLineupSide = "Home";

    public MatchDetailViewModel(ApiService api, IMatchDetailsService matches)
    {
        _api = api;
        _matches = matches;
    }

    public bool IsLineupTab => SelectedTab == "Lineup";
    public bool IsEventsTab => SelectedTab == "Events";
    public bool IsInfoTab => SelectedTab == "Info";

    public MatchLineupSideDto? SelectedSideLineup => SelectedLineupSide == "Away" ? _lineup?.Away : _lineup?.Home;

    public string? SelectedSideTeamName => SelectedLineupSide == "Away" ? Match?.AwayTitle : Match?.Title;

    partial void OnMatchChanged(MatchSidesVm? value) => OnPropertyChanged(nameof(SelectedSideTeamName));

    public async Task LoadAsync(int matchId)
    {
        var match = await _matches.GetDetailsAsync(matchId);
        if (match != null) Match = new MatchSidesVm(match.TeamNameA, match.TeamNameB);
        if (await _api.GetMatchAsync(matchId) is { } live)
            Clock = new LiveMatchClock(live.LiveMinuteBase, live.LivePeriod, live.LiveSyncedAt?.ToLocalTime());
        var response = await _api.GetMatchDetailsAsync(matchId);
        // No details from the server leaves the tabs as they were.
        if (response == null) return;
        _lineup = response.Lineup;
        Details = response.Details;
        OnPropertyChanged(nameof(SelectedSideLineup));
    }

    [RelayCommand]
    private void SelectTab(string tab) => SelectedTab = tab;

    [RelayCommand]
    private void SelectLineupSide(string side) => SelectedLineupSide = side;
}
