/*
 * Runs a search as the user types, showing cached results first and then fresh ones from the
 * server. Each change to the query text cancels the previous search and starts a new one. That
 * search first shows any cached result, checking the in-memory dictionary and then the persisted
 * cache. It then waits 350 ms and asks the search service for fresh results, which replace the
 * list and are written back to both caches. Channels are listed before matches.
 */
using System.Collections.ObjectModel;
using AlveRex.Catalog.Services;
using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

public partial class SearchViewModel : ObservableObject
{
    private readonly SearchService _search;
    private readonly PlayerLauncher _playerLauncher;
    private readonly ApiCacheService _cache;
    /// <summary>
    /// Replaced on every query change; cancelling the old source stops that search's delay, server
    /// call and result application.
    /// </summary>
    private CancellationTokenSource? _debounceCts;

    // Cache بالذاكرة لآخر البحوث — يتجنّب الرجوع للسيرفر عند الضغط على نفس الكلمة مرة أخرى
    private readonly Dictionary<string, SearchResultDto> _memoryCache = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasNoResults))]
    private string queryText = string.Empty;

    [ObservableProperty]
    private bool isSearching;

    public ObservableCollection<SectionItemVm> Results { get; } = new();

    public SearchViewModel(SearchService search, PlayerLauncher playerLauncher, ApiCacheService cache)
    {
        _search = search;
        _playerLauncher = playerLauncher;
        _cache = cache;
    }

    /// <summary>
    /// Example: query "abc" with an empty list after searching gives true; a blank query gives
    /// false.
    /// </summary>
    public bool HasNoResults => !IsSearching && !string.IsNullOrWhiteSpace(QueryText) && Results.Count == 0;

    partial void OnQueryTextChanged(string value) => _ = SearchAsync(value);

    /// <summary>
    /// Example: " News " and "news" share the key "search_news".
    /// </summary>
    private static string CacheKey(string query) => "search_" + query.Trim().ToLowerInvariant();

    private async Task SearchAsync(string query)
    {
        _debounceCts?.Cancel();
        // The local copies keep the later checks tied to this call's token, not a newer search's.
        var cts = _debounceCts = new CancellationTokenSource();
        var ct = cts.Token;

        if (string.IsNullOrWhiteSpace(query))
        {
            IsSearching = false;
            Results.Clear();
            OnPropertyChanged(nameof(HasNoResults));
            return;
        }

        var key = CacheKey(query);

        if (_memoryCache.TryGetValue(key, out var inMemory))
        {
            ApplyResults(inMemory);
        }
        else
        {
            var persisted = await _cache.GetAsync<SearchResultDto>(key);
            if (ct.IsCancellationRequested) return;

            if (persisted?.Value is { } cached)
            {
                _memoryCache[key] = cached;
                ApplyResults(cached);
            }
            else
            {
                // The spinner appears only when nothing cached can be shown meanwhile.
                IsSearching = true;
                OnPropertyChanged(nameof(HasNoResults));
            }
        }

        try
        {
            // Typing again within 350 ms cancels this delay, and the exception is caught below.
            await Task.Delay(350, ct);
            var result = await _search.SearchAsync(query, ct);
            if (ct.IsCancellationRequested) return;

            // حدّث الذاكرة وكاش الجهاز بالنتائج الطازجة
            _memoryCache[key] = result;
            ApplyResults(result);
            // The device-cache write is not awaited, so results appear without waiting for it.
            _ = _cache.SetAsync(key, result);
        }
        catch (TaskCanceledException) { }
        catch { /* keep existing results (cached or empty) on network failure */ }
        finally
        {
            // A cancelled search leaves the spinner to the newer one.
            if (!ct.IsCancellationRequested) IsSearching = false;
            OnPropertyChanged(nameof(HasNoResults));
        }
    }

    private void ApplyResults(SearchResultDto result)
    {
        Results.Clear();
        foreach (var c in result.Channels)
            Results.Add(new SectionItemVm(c.Id, c.Name, c.LogoUrl, "قناة", new PlayRef("Channel", c.Id, false), ContentType: "Channel"));
        foreach (var m in result.Matches)
            Results.Add(new SectionItemVm(m.Id, $"{m.HomeTeam} × {m.AwayTeam}", m.HomeTeamLogo, m.Competition, null, ContentType: "Match"));
    }

    [RelayCommand]
    private async Task OpenItemAsync(SectionItemVm item)
    {
        // Match items are built with no play reference, so opening them does nothing.
        if (item.Play is null) return;
        await _playerLauncher.LaunchAsync(item.Title, item.Play.ContentType, item.Play.ContentId, item.Play.IsSeekable, fromSeconds: 0);
    }
}
