using System.Collections.ObjectModel;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// The team picker: the server's teams with the stored choice ticked; each toggle saves the picked
/// ids at once (the notification settings page counts them).
/// </summary>
public partial class TeamPickerViewModel : ObservableObject
{
    private readonly ApiService _api;
    private readonly NotificationPreferencesService _prefs;

    public ObservableCollection<TeamOptionVm> Teams { get; } = new();

    [ObservableProperty] private bool isBusy;

    public TeamPickerViewModel(ApiService api, NotificationPreferencesService prefs)
    {
        _api = api;
        _prefs = prefs;
    }

    [RelayCommand]
    private async Task LoadAsync()
    {
        IsBusy = true;
        try
        {
            var picked = _prefs.SelectedTeamIds;
            var teams = await _api.GetTeamsAsync();
            Teams.ReplaceAll(teams.Select(t => new TeamOptionVm(t, picked.Contains(t.Id))).ToList());
        }
        catch (HttpRequestException) { }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    private Task ToggleAsync(TeamOptionVm option)
    {
        option.IsSelected = !option.IsSelected;
        return _prefs.SetSelectedTeamIdsAsync(Teams.Where(t => t.IsSelected).Select(t => t.Team.Id));
    }
}
