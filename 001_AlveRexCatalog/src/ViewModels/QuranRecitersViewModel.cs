/*
 * Fetches the reciter list into a private cache and shows a filtered copy in Reciters; each change
 * to SearchQuery re-filters that cache without another request. A failed fetch sets HasError and
 * leaves the cache empty, so a later load tries again. Choosing a reciter navigates to the surah
 * page with the reciter object as a parameter.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Services;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// صفحة قائمة مشايخ التلاوة — تجلب قائمة القراء وتسمح بالبحث
/// وعند الضغط تفتح صفحة السور لتلاوة القارئ المختار.
/// </summary>
public partial class QuranRecitersViewModel : ObservableObject
{
    private readonly QuranApiService _quranApi;

    public ObservableCollection<QuranReciterDto> Reciters { get; } = new();

    [ObservableProperty]
    private string searchQuery = string.Empty;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool hasError;

    private List<QuranReciterDto> _allReciters = new();

    public QuranRecitersViewModel(QuranApiService quranApi)
    {
        _quranApi = quranApi;
    }

    public bool HasNothing => !IsBusy && !HasError && Reciters.Count == 0;

    partial void OnSearchQueryChanged(string value) => ApplyFilter();

    [RelayCommand]
    private async Task LoadAsync()
    {
        // A non-empty cache means an earlier fetch succeeded, so the call only re-applies the
        // current search.
        if (_allReciters.Count > 0)
        {
            ApplyFilter();
            return;
        }

        IsBusy = true;
        HasError = false;
        try
        {
            _allReciters = await _quranApi.GetRecitersAsync();
            ApplyFilter();
        }
        catch
        {
            HasError = true;
        }
        finally
        {
            IsBusy = false;
            OnPropertyChanged(nameof(HasNothing));
        }
    }

    private void ApplyFilter()
    {
        // A blank query shows the whole cache; otherwise names are matched as case-insensitive
        // substrings, so "abd" keeps "Abdul".
        var list = string.IsNullOrWhiteSpace(SearchQuery)
            ? _allReciters
            : _allReciters.Where(r => r.Name.Contains(SearchQuery, StringComparison.OrdinalIgnoreCase)).ToList();

        Reciters.ReplaceAll(list);
        OnPropertyChanged(nameof(HasNothing));
    }

    [RelayCommand]
    private async Task OpenAsync(QuranReciterDto reciter)
    {
        // The surah page loads and plays nothing without a moshaf, so such reciters are not
        // opened.
        if (reciter.PrimaryMoshaf is null) return;
        await Shell.Current.GoToAsync(nameof(Pages.QuranSurahsPage), new Dictionary<string, object>
        {
            ["Reciter"] = reciter,
        });
    }
}
