/*
 * Shows the surahs available in one reciter's primary moshaf and plays a chosen one through the
 * player launcher. SetReciter must run before LoadAsync, since it stores the reciter and moshaf,
 * and without a moshaf both loading and playing do nothing. LoadAsync fetches the full surah list,
 * keeps only the ids listed in the moshaf and caches them. SearchQuery changes then re-filter that
 * cache by name without refetching.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Services;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// صفحة قائمة سور المصحف المسموعة لقارئ واحد (مصحف مرتل محدد).
/// كل سورة لها ملف صوتي كامل — يضغط الزائر على سورة لتشغيلها مباشرة.
/// </summary>
public partial class QuranSurahsViewModel : ObservableObject
{
    private readonly QuranApiService _quranApi;
    private readonly PlayerLauncher _playerLauncher;

    public ObservableCollection<QuranSurahDto> Surahs { get; } = new();

    [ObservableProperty]
    private string searchQuery = string.Empty;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool hasError;

    private List<QuranSurahDto> _allSurahs = new();

    public QuranSurahsViewModel(QuranApiService quranApi, PlayerLauncher playerLauncher)
    {
        _quranApi = quranApi;
        _playerLauncher = playerLauncher;
    }

    public QuranReciterDto? Reciter { get; private set; }
    public QuranMoshafDto? Moshaf { get; private set; }

    public string ReciterName => Reciter?.Name ?? string.Empty;
    public string MoshafName => Moshaf?.Name ?? string.Empty;

    public bool HasNothing => !IsBusy && !HasError && Surahs.Count == 0;

    partial void OnSearchQueryChanged(string value) => ApplyFilter();

    public void SetReciter(QuranReciterDto reciter)
    {
        Reciter = reciter;
        Moshaf = reciter.PrimaryMoshaf;
        // ReciterName and MoshafName are computed, so they are notified by hand after the reciter
        // changes.
        OnPropertyChanged(nameof(ReciterName));
        OnPropertyChanged(nameof(MoshafName));
    }

    [RelayCommand]
    private async Task LoadAsync()
    {
        if (Moshaf is null) return;
        // A filled cache skips the request and only re-applies the search.
        if (_allSurahs.Count > 0)
        {
            ApplyFilter();
            return;
        }

        IsBusy = true;
        HasError = false;
        try
        {
            var all = await _quranApi.GetSuwarAsync();
            // Keeps surahs whose Id appears in the moshaf's SurahIds, so ids {1, 2} leave just
            // those two, in the fetched list's order.
            _allSurahs = all.Where(s => Moshaf.SurahIds.Contains(s.Id)).ToList();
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
        var list = string.IsNullOrWhiteSpace(SearchQuery)
            ? _allSurahs
            : _allSurahs.Where(s => s.Name.Contains(SearchQuery, StringComparison.OrdinalIgnoreCase)).ToList();

        Surahs.ReplaceAll(list);
        OnPropertyChanged(nameof(HasNothing));
    }

    [RelayCommand]
    private async Task PlayAsync(QuranSurahDto surah)
    {
        if (Moshaf is null || Reciter is null) return;

        var url = QuranApiService.BuildAudioUrl(Moshaf, surah.Id);
        // The title is the Arabic word for surah, the surah name, a dash and the reciter name.
        var title = $"سورة {surah.Name} - {Reciter.Name}";

        await _playerLauncher.LaunchMatchSourceAsync(title, url, null, null, null, "audio");
    }
}
