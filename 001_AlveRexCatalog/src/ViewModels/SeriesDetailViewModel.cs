/*
 * Backs a series detail screen. It loads a series' episodes, groups them into seasons with each
 * episode's watch progress, and shows one season at a time. LoadAsync first applies any cached
 * episode list and starts loading series metadata in the background. It then fetches fresh
 * episodes, applies them again and writes them back to the cache. ApplyEpisodes rebuilds the
 * private season list and the Seasons pills, and ShowSelectedSeason copies the chosen season into
 * Episodes, which is re-run whenever SelectedSeasonNumber changes.
 */
using System.Collections.ObjectModel;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Services;
using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

public partial class SeriesDetailViewModel : ObservableObject
{
    private readonly ApiService _api;
    private readonly PlayerLauncher _playerLauncher;
    private readonly WatchProgressService _watchProgress;
    private readonly ApiCacheService _cache;

    public ObservableCollection<EpisodeItemVm> Episodes { get; } = [];
    public ObservableCollection<SeasonPillVm> Seasons { get; } = [];

    [ObservableProperty] private int seriesId;
    [ObservableProperty] private string seriesTitle = "";
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasPoster))]     private string? posterUrl;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasDescription))] private string? seriesDescription;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasRating))]     private double? rating;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasGenres))]     private string? genres;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private int selectedSeasonNumber;
    [ObservableProperty] private double selectedSeasonProgress;

    /// <summary>
    /// Every season built by the last ApplyEpisodes, in ascending season order; Episodes holds the
    /// contents of at most one of these at a time.
    /// </summary>
    private readonly List<SeasonGroupVm> _allSeasons = [];

    /// <summary>
    /// Fraction of an episode's duration at or beyond which it counts as fully watched.
    /// </summary>
    private const double WatchedThreshold = 0.9;

    public SeriesDetailViewModel(ApiService api, PlayerLauncher playerLauncher,
        WatchProgressService watchProgress, ApiCacheService cache)
    {
        _api = api;
        _playerLauncher = playerLauncher;
        _watchProgress = watchProgress;
        _cache = cache;
    }

    public bool HasPoster => !string.IsNullOrWhiteSpace(PosterUrl);
    public bool HasDescription => !string.IsNullOrWhiteSpace(SeriesDescription);
    public bool HasRating => Rating is > 0;
    public bool HasGenres => !string.IsNullOrWhiteSpace(Genres);
    public string RatingLabel => Rating is { } r ? $"⭐ {r:0.0}" : "";

    /// <summary>
    /// Not raised automatically when IsBusy or the season list changes, so LoadAsync and
    /// ApplyEpisodes raise it by hand.
    /// </summary>
    public bool HasNoEpisodes => !IsBusy && _allSeasons.Count == 0;

    /// <summary>
    /// Built from SeriesId, so SeriesId must be set before LoadAsync runs.
    /// </summary>
    private string CacheKey => $"series_episodes_{SeriesId}";

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Prevents overlapping loads and does nothing until a nonzero SeriesId has been assigned.
        if (IsBusy || SeriesId == 0) return;
        IsBusy = true;

        var cached = await _cache.GetAsync<List<EpisodeDto>>(CacheKey);
        // Cached episodes give the screen content at once; the fresh fetch below rebuilds
        // everything, since ApplyEpisodes clears both lists before filling them.
        if (cached?.Value is { } cachedEpisodes)
        {
            try { await ApplyEpisodes(cachedEpisodes); }
            catch (Exception) { }
        }

        // Not awaited, so series metadata loads alongside the episode fetch, and LoadAsync never
        // observes its result or failure.
        _ = LoadSeriesInfoAsync();

        try
        {
            var episodes = await _api.GetEpisodesAsync(SeriesId);
            await ApplyEpisodes(episodes);
            // The cache write is not awaited and happens only after the fresh list has been
            // applied without throwing.
            _ = _cache.SetAsync(CacheKey, episodes);
        }
        catch { }
        finally
        {
            IsBusy = false;
            OnPropertyChanged(nameof(HasNoEpisodes));
        }
    }

    private async Task LoadSeriesInfoAsync()
    {
        var series = await _api.GetSeriesByIdAsync(SeriesId);
        if (series == null) return;

        SeriesTitle = series.Title;
        PosterUrl = series.PosterUrl;
        SeriesDescription = series.Description;
        Rating = series.Rating;
        Genres = series.Genres;
    }

    private async Task ApplyEpisodes(List<EpisodeDto> episodes)
    {
        // One bulk progress call covers every episode of the show.
        var progressByEpisode = await _watchProgress
            .GetBulkProgressAsync("Episode", episodes.Select(e => e.Id));

        _allSeasons.Clear();
        Seasons.Clear();

        // Seasons are sorted ascending and episodes within each season by episode number, so pills
        // and list appear in order.
        foreach (var group in episodes.GroupBy(e => e.SeasonNumber).OrderBy(g => g.Key))
        {
            var season = new SeasonGroupVm(group.Key);
            foreach (var ep in group.OrderBy(e => e.EpisodeNumber))
            {
                // Use the episode's listed runtime; fall back to the duration
                // recorded with its watch progress.
                var totalSeconds = (ep.DurationMinutes ?? 0) * 60;

                bool watched = false;
                double progress = 0;
                if (progressByEpisode.TryGetValue(ep.Id, out var p) && p.DurationSeconds > 0)
                {
                    // Position divided by duration, clamped to 0–1: 1620 of 1800 seconds gives
                    // 0.9, which meets WatchedThreshold.
                    progress = Math.Clamp((double)p.PositionSeconds / p.DurationSeconds, 0, 1);
                    watched = progress >= WatchedThreshold;
                    // With no listed runtime, a recorded duration of 2700 seconds gives 45 minutes
                    // below; integer division turns 90 seconds into 1 minute.
                    if (totalSeconds <= 0) totalSeconds = p.DurationSeconds;
                }

                // Watched episodes are given progress 0, so partial progress is reported only for
                // unfinished ones.
                season.Add(new EpisodeItemVm(
                    ep.Id,
                    ep.Title,
                    $"S{ep.SeasonNumber}E{ep.EpisodeNumber}",
                    ep.ThumbnailUrl,
                    totalSeconds / 60,
                    watched,
                    watched ? 0 : progress));
            }
            _allSeasons.Add(season);
            Seasons.Add(new SeasonPillVm(group.Key));
        }

        // Preserve the user's current season tab when refreshing from the background fetch;
        // fall back to the first available season otherwise.
        var keepSelected = _allSeasons.Any(g => g.SeasonNumber == SelectedSeasonNumber);
        SelectedSeasonNumber = keepSelected
            ? SelectedSeasonNumber
            : _allSeasons.FirstOrDefault()?.SeasonNumber ?? 0;

        // When the season number is unchanged, the generated setter does not call
        // OnSelectedSeasonNumberChanged, so the pills and Episodes are refreshed here explicitly.
        foreach (var pill in Seasons) pill.IsSelected = pill.SeasonNumber == SelectedSeasonNumber;
        ShowSelectedSeason();
        OnPropertyChanged(nameof(HasNoEpisodes));
    }

    private void ShowSelectedSeason()
    {
        var group = _allSeasons.FirstOrDefault(g => g.SeasonNumber == SelectedSeasonNumber);
        // Reached when there are no episodes and the selection has fallen back to 0.
        if (group == null)
        {
            Episodes.Clear();
            SelectedSeasonProgress = 0;
            return;
        }

        Episodes.ReplaceAll(group.ToList());
        SelectedSeasonProgress = group.WatchedFraction;
    }

    /// <summary>
    /// Runs on every change of SelectedSeasonNumber, including changes from SelectSeason and
    /// ApplyEpisodes, keeping the highlighted pill and the visible episodes in step with the
    /// number.
    /// </summary>
    partial void OnSelectedSeasonNumberChanged(int value)
    {
        foreach (var pill in Seasons)
            pill.IsSelected = pill.SeasonNumber == value;
        ShowSelectedSeason();
    }

    [RelayCommand]
    private async Task OpenEpisodeAsync(EpisodeItemVm episode)
    {
        // The resume lookup is started but not awaited here; the launcher receives the pending
        // task.
        var resumeTask = _watchProgress.GetResumePositionAsync("Episode", episode.Id);
        await _playerLauncher.LaunchAsync(episode.Title, "Episode", episode.Id, true, resumeTask);
    }

    [RelayCommand]
    private void SelectSeason(SeasonPillVm pill) => SelectedSeasonNumber = pill.SeasonNumber;
}
