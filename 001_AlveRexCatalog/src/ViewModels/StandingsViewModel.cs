/*
 * Fetches one standings group by GroupId and fills Rows with its rows in the order received. It
 * takes the group's name as Title only when no title was passed.
 */
using System.Collections.ObjectModel;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Services;
using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

/// <summary>A standings group's table (StandingsPage), rows in the server's order.</summary>
public partial class StandingsViewModel : ObservableObject
{
    private readonly ApiService _api;

    public ObservableCollection<StandingsRowDto> Rows { get; } = new();

    [ObservableProperty] private int groupId;
    [ObservableProperty] private string title = "";
    [ObservableProperty] private bool isBusy;

    public StandingsViewModel(ApiService api) => _api = api;

    [RelayCommand]
    private async Task LoadAsync()
    {
        if (GroupId <= 0) return;
        IsBusy = true;
        try
        {
            var group = await _api.GetStandingsGroupAsync(GroupId);
            // Returning here still runs finally, so IsBusy resets. The previous rows stay when the
            // group is not found.
            if (group == null) return;
            // A title passed through navigation is kept. The group's name only fills in a blank
            // one.
            if (string.IsNullOrWhiteSpace(Title)) Title = group.Name;
            Rows.ReplaceAll(group.Rows);
        }
        catch (HttpRequestException) { }
        finally { IsBusy = false; }
    }
}
