/*
 * Fetches news summaries into a bound collection and navigates to a detail page for a chosen item.
 * LoadAsync clears HasError first, then either replaces the whole list or, on any exception, sets
 * HasError and leaves the previous items in place.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Services;
using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

public partial class NewsListViewModel : ObservableObject
{
    private readonly ApiService _api;

    public ObservableCollection<NewsSummaryDto> Items { get; } = new();

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool hasError;

    public NewsListViewModel(ApiService api)
    {
        _api = api;
    }

    /// <summary>
    /// This is computed rather than stored, so LoadAsync raises its change itself once loading
    /// ends.
    /// </summary>
    public bool HasNothing => !IsBusy && !HasError && Items.Count == 0;

    [RelayCommand]
    private async Task LoadAsync()
    {
        IsBusy = true;
        HasError = false;
        try
        {
            var data = await _api.GetNewsAsync();
            Items.ReplaceAll(data.ToList());
        }
        catch
        {
            HasError = true;
        }
        finally { IsBusy = false; OnPropertyChanged(nameof(HasNothing)); }
    }

    [RelayCommand]
    private async Task OpenAsync(NewsSummaryDto item)
    {
        // The title is escaped so characters such as spaces or '&' cannot break the query string;
        // a null title becomes an empty value.
        await Shell.Current.GoToAsync(
            $"NewsDetailPage?id={item.Id}&title={Uri.EscapeDataString(item.Title ?? "")}");
    }
}
