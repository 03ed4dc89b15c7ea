/*
 * Loads one movie by MovieId and exposes it along with a one-line Details summary. It plays the
 * movie through PlayerLauncher, starting from the resume position WatchProgressService reports.
 */
using AlveRex.Catalog.Services;
using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

/// <summary>A movie's details (MovieDetailPage) and playing it from its resume position.</summary>
public partial class MovieDetailViewModel : ObservableObject
{
    private readonly ApiService _api;
    private readonly PlayerLauncher _playerLauncher;
    private readonly WatchProgressService _watchProgress;

    [ObservableProperty] private int movieId;
    [ObservableProperty] private string title = "";
    /// <summary>
    /// Setting Movie also raises Details, which is computed from it. For example, year 2020, 120
    /// minutes, no genres and rating 8 give the year, the minutes text and "⭐ 8.0" joined by " · ".
    /// Missing parts are skipped.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Details))] private MovieDto? movie;
    [ObservableProperty] private bool isBusy;

    public MovieDetailViewModel(ApiService api, PlayerLauncher playerLauncher, WatchProgressService watchProgress)
    {
        _api = api;
        _playerLauncher = playerLauncher;
        _watchProgress = watchProgress;
    }

    /// <summary>Year · duration · genres · rating, the known ones only.</summary>
    public string Details => Movie is not { } m ? "" : string.Join(" · ", new[]
    {
        m.ReleaseYear?.ToString(), m.DurationMinutes is { } d ? $"{d} دقيقة" : null, m.Genres, m.Rating is { } r ? $"⭐ {r:0.0}" : null
    }.Where(x => !string.IsNullOrWhiteSpace(x)));

    [RelayCommand]
    private async Task LoadAsync()
    {
        if (MovieId <= 0) return;
        IsBusy = true;
        try
        {
            // A null result clears any earlier movie and keeps the passed Title. An HTTP failure
            // leaves both as they were.
            Movie = await _api.GetMovieByIdAsync(MovieId);
            if (Movie != null) Title = Movie.Title;
        }
        catch (HttpRequestException) { }
        finally { IsBusy = false; }
    }

    /// <summary>
    /// The resume lookup is handed to LaunchAsync as a started task rather than an awaited value.
    /// Title and MovieId are read at the moment of the call.
    /// </summary>
    [RelayCommand]
    private Task PlayAsync() =>
        _playerLauncher.LaunchAsync(Title, "Movie", MovieId, true, _watchProgress.GetResumePositionAsync("Movie", MovieId));
}
