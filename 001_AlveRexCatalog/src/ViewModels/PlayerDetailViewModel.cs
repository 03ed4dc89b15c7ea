/*
 * Fetches one player's details by PlayerId into Player, with IsBusy set to true while the request
 * runs.
 */
using AlveRex.Catalog.Services;
using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

/// <summary>A scorer's page (PlayerDetailPage?playerId=): name, team and goals.</summary>
public partial class PlayerDetailViewModel : ObservableObject
{
    private readonly ApiService _api;

    [ObservableProperty] private int playerId;
    [ObservableProperty] private PlayerDetailDto? player;
    [ObservableProperty] private bool isBusy;

    public PlayerDetailViewModel(ApiService api) => _api = api;

    [RelayCommand]
    private async Task LoadAsync()
    {
        // Ids of zero or less are ignored. An HTTP failure keeps the previous Player, and finally
        // always resets IsBusy.
        if (PlayerId <= 0) return;
        IsBusy = true;
        try { Player = await _api.GetPlayerAsync(PlayerId); }
        catch (HttpRequestException) { }
        finally { IsBusy = false; }
    }
}
