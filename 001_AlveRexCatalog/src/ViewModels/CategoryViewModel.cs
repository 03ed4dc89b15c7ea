/*
 * Loads a category's channels, movies and series concurrently and flattens them into one
 * SectionItemVm list: channels first, then movies, then series. Opening an item is delegated to
 * the injected SectionItemsViewModel's OpenItem command, so items open exactly as they do in a
 * section.
 */
using System.Collections.ObjectModel;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// One category's channels, movies and series (CategoryPage); an item opens the way a section item
/// opens (channel plays, movie and series open their pages).
/// </summary>
public partial class CategoryViewModel : ObservableObject
{
    private readonly ApiService _api;
    private readonly SectionItemsViewModel _opener;

    public ObservableCollection<SectionItemVm> Items { get; } = new();

    [ObservableProperty] private int categoryId;
    [ObservableProperty] private string title = "";
    [ObservableProperty] private bool isBusy;

    public CategoryViewModel(ApiService api, SectionItemsViewModel opener)
    {
        _api = api;
        _opener = opener;
    }

    /// <summary>
    /// Computed from IsBusy and Items and raised only in LoadAsync's finally block, so bindings see
    /// it change once per completed load.
    /// </summary>
    public bool HasNothing => !IsBusy && Items.Count == 0;

    [RelayCommand]
    private async Task LoadAsync()
    {
        if (CategoryId <= 0) return;
        IsBusy = true;
        try
        {
            // All three requests start before any is awaited, so they run concurrently. If any one
            // fails, WhenAll throws and Items is left untouched.
            var channels = _api.GetCategoryChannelsAsync(CategoryId);
            var movies = _api.GetCategoryMoviesAsync(CategoryId);
            var series = _api.GetCategorySeriesAsync(CategoryId);
            await Task.WhenAll(channels, movies, series);
            // Result does not block here because WhenAll has completed all three tasks. Channels
            // get a PlayRef with false and no subtitle. Movies get a PlayRef with true and show
            // their release year. Series show their genres and carry no PlayRef.
            Items.ReplaceAll(channels.Result.Select(c => new SectionItemVm(c.Id, c.Name, c.LogoUrl, null, new PlayRef("Channel", c.Id, false), "Channel", "Channel"))
                .Concat(movies.Result.Select(m => new SectionItemVm(m.Id, m.Title, m.PosterUrl, m.ReleaseYear?.ToString(), new PlayRef("Movie", m.Id, true), "Movie", "Movie")))
                .Concat(series.Result.Select(s => new SectionItemVm(s.Id, s.Title, s.PosterUrl, s.Genres, null, "Series"))).ToList());
        }
        catch (HttpRequestException) { /* the items shown stay */ }
        finally { IsBusy = false; OnPropertyChanged(nameof(HasNothing)); }
    }

    [RelayCommand]
    private Task OpenAsync(SectionItemVm item) => _opener.OpenItemCommand.ExecuteAsync(item);
}
