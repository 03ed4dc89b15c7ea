/*
 * Loads one news item by id and exposes a title that shows the supplied fallback until the item
 * arrives. LoadAsync does nothing unless NewsId is positive, so the id must be set before the
 * command runs.
 */
using System;
using System.Threading.Tasks;
using AlveRex.Catalog.Services;
using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

public partial class NewsDetailViewModel : ObservableObject
{
    private readonly ApiService _api;

    [ObservableProperty] private int newsId;
    [ObservableProperty] private NewsDetailDto? item;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayTitle))]
    private string? fallbackTitle = "";

    public NewsDetailViewModel(ApiService api)
    {
        _api = api;
    }

    public string? DisplayTitle => Item?.Title ?? FallbackTitle;

    [RelayCommand]
    private async Task LoadAsync()
    {
        if (NewsId <= 0) return;
        IsBusy = true;
        try
        {
            Item = await _api.GetNewsDetailAsync(NewsId);
            // Item's generated setter does not notify DisplayTitle, so its change is raised here
            // by hand.
            OnPropertyChanged(nameof(DisplayTitle));
        }
        finally { IsBusy = false; }
    }
}
