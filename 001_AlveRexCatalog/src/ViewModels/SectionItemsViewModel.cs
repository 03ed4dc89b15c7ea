/*
 * Shows one section's items as either a poster grid or a list, with a title search and navigation
 * when an item is tapped. The section arrives through the navigation service's pending slot
 * (LoadFromPending) or is reloaded from the home screen API (RefreshAsync). Both paths replace the
 * unfiltered item list and then run ApplyFilter, which fills one of the two bound collections and
 * clears the other. The layout is chosen from the first item's Kind. Opening an item routes by
 * Kind to a detail page, a custom item page or the player, and locked categories ask for a
 * password first.
 */
using System.Collections.ObjectModel;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Services;
using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

public partial class SectionItemsViewModel : ObservableObject
{
    private readonly SectionNavigationService _navigation;
    private readonly CustomItemNavigationService _customItemNavigation;
    private readonly PlayerLauncher _playerLauncher;
    private readonly WatchProgressService _watchProgress;
    private readonly ReportService _reports;
    private readonly ApiService _api;
    private readonly CategoryUnlockService _categoryUnlock;

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool isRefreshing;
    [ObservableProperty] private string title = "";
    /// <summary>
    /// Items and PosterItems are both BulkObservableCollection instances; after ApplyFilter only
    /// one of them holds the filtered items, chosen by IsPosterGrid.
    /// </summary>
    public ObservableCollection<SectionItemVm> Items { get; } = new BulkObservableCollection<SectionItemVm>();
    public ObservableCollection<SectionItemVm> PosterItems { get; } = new BulkObservableCollection<SectionItemVm>();
    private int _sectionId;
    // العدد اللي ظاهر حاليًا (بعد الفلترة)
    private int _visibleCount;
    /// <summary>
    /// Unfiltered items of the current section; the search reads this list and never changes it.
    /// </summary>
    private List<SectionItemVm> _allItems = new();

    [ObservableProperty] private string searchQuery = "";

    public SectionItemsViewModel(
        SectionNavigationService navigation,
        CustomItemNavigationService customItemNavigation,
        PlayerLauncher playerLauncher,
        WatchProgressService watchProgress,
        ReportService reports,
        ApiService api,
        CategoryUnlockService categoryUnlock)
    {
        _navigation = navigation;
        _customItemNavigation = customItemNavigation;
        _playerLauncher = playerLauncher;
        _watchProgress = watchProgress;
        _reports = reports;
        _api = api;
        _categoryUnlock = categoryUnlock;
    }

    /// <summary>
    /// لو القسم قسم محمي (IsLocked) ولسه ما اتفتحش، بيعرض حوار إدخال كلمة السر
    /// ويراجعها عند السيرفر. بيرجع true لو القسم مفتوح دلوقتي.
    /// </summary>
    private async Task<bool> EnsureCategoryUnlockedAsync(SectionItemVm item)
    {
        // قسم مش محمي أصلًا => مفتوح علطول من غير أسئلة (شغل القسم العادي زي ما هو)
        if (!item.IsLocked) return true;
        // اتفتح قبل كدة => مفتوح من غير أسئلة كمان، ومن غير نداء للسيرفر
        if (_categoryUnlock.IsUnlocked(item.Id)) return true;

        // Dialogs are shown on the page of the first application window; with no page there is
        // nothing to prompt on, so the section stays locked.
        var page = Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault()?.Page;
        if (page == null) return false;

        var password = await page.DisplayPromptAsync("قسم محمي", "ادخل كلمة السر لفتح هذا القسم",
            "دخول", "إلغاء", placeholder: "كلمة السر", maxLength: 50, keyboard: Keyboard.Text);
        // Both Cancel and an empty entry end here without calling the server.
        if (string.IsNullOrEmpty(password)) return false;

        var ok = await _api.VerifyCategoryPasswordAsync(item.Id, password);
        if (!ok)
        {
            await page.DisplayAlert(null, "كلمة السر غير صحيحة", "تمام");
            return false;
        }

        // Recording the unlock lets later taps on the same id skip both the prompt and the server
        // check.
        _categoryUnlock.MarkUnlocked(item.Id);
        return true;
    }

    /// <summary>
    /// Only the Items count is checked here, not PosterItems.
    /// </summary>
    public bool ShowLoadingOverlay => IsBusy && Items.Count == 0;

    [RelayCommand]
    private async Task ReportIssueAsync(SectionItemVm item)
    {
        // Reporting applies only to channels; any other content type returns without doing
        // anything.
        if (item.Play?.ContentType != "Channel") return;
        var page = Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault()?.Page;
        var sent = await _reports.ReportChannelAsync(item.Play.ContentId);
        if (page != null)
            await page.DisplayAlert(null, sent ? "شكرًا، اتبعت البلاغ" : "تعذّر إرسال البلاغ", "تمام");
    }

    public bool HasNothing => !HasSearchQuery && _visibleCount == 0;

    // لو المستخدم كاتب حروف في مربع البحث وما ظهرش ولا عنصر يبقى الحالة
    // "مافيش نتيجة للبحث" مش "القسم فاضي"
    public bool HasSearchQuery => !string.IsNullOrWhiteSpace(SearchQuery);
    public bool HasNoSearchResults => HasSearchQuery && _visibleCount == 0 && _allItems.Count > 0;

    [RelayCommand]
    private void ClearSearch() => SearchQuery = "";

    /// <summary>
    /// The layout depends only on the first item's Kind, so a mixed section takes the layout of its
    /// first entry. Because the `is ... or ...` pattern binds before &amp;&amp;, an empty list
    /// gives false.
    /// </summary>
    public bool IsCategoryList => _allItems.Count > 0 && _allItems[0].Kind is "Category" or "InfoGrid";

    // شبكة بوسترات (أفلام/مسلسلات)
    public bool IsPosterGrid => _allItems.Count > 0 && _allItems[0].Kind is "Movie" or "Series" or "InfoPoster";

    /// <summary>
    /// A Kind that is neither category-like nor poster-like also falls back to "list".
    /// </summary>
    public string LayoutMode => IsCategoryList ? "list" : IsPosterGrid ? "poster" : "list";

    public bool ShowCollectionView => !IsCategoryList && !IsPosterGrid;

    // بنستهلك الشريحة اللي الصفحة اللي فاتت حطّتها، من غير نداء شبكة للقسم
    public void LoadFromPending()
    {
        var section = _navigation.Pending;
        _sectionId = section?.SectionId ?? 0;
        Title = section?.Title ?? "";
        SearchQuery = "";
        // ToList builds a new list, so later filtering works on this view model's own list.
        _allItems = section?.Items.ToList() ?? new();
        // Clearing SearchQuery above may already have filtered the old list once. This call makes
        // sure the new items are shown even when the query was already empty.
        ApplyFilter();
        // These derived properties have no generated notifications, so they are raised by hand
        // after _allItems changes.
        OnPropertyChanged(nameof(IsCategoryList));
        OnPropertyChanged(nameof(IsPosterGrid));
        OnPropertyChanged(nameof(LayoutMode));
        OnPropertyChanged(nameof(ShowCollectionView));
    }

    [RelayCommand]
    private async Task RefreshAsync()
    {
        if (IsRefreshing) return;
        IsRefreshing = true;
        // الحمل الأول (مافيش عناصر لسه): شاشة الحمل الكاملة؛ عند الإعادة والداتا موجودة من قبل بنكتفي بمؤشر الـ refresh
        if (Items.Count == 0 && PosterItems.Count == 0)
        {
            IsBusy = true;
            OnPropertyChanged(nameof(ShowLoadingOverlay));
        }
        try
        {
            // Without a section id there is nothing to fetch, but the finally block still clears
            // both busy flags.
            if (_sectionId == 0) return;
            // بنجيب الشاشة ونقطع منها القسم المطلوب
            var screen = await _api.GetScreenAsync("home", DeviceIdProvider.Current);
            var fresh = screen?.Sections.FirstOrDefault(s => s.Id == _sectionId);
            if (fresh == null) return;
            var section = SectionVmBuilder.BuildSectionVm(fresh);
            // Writing the rebuilt section back to Pending keeps a later LoadFromPending in step
            // with the refreshed data.
            _navigation.Pending = section;
            Title = section.Title;
            _allItems = section.Items;
            // The current search text is kept, so the refreshed items are filtered by it at once.
            ApplyFilter();
            OnPropertyChanged(nameof(IsCategoryList));
            OnPropertyChanged(nameof(IsPosterGrid));
            OnPropertyChanged(nameof(LayoutMode));
            OnPropertyChanged(nameof(ShowCollectionView));
        }
        catch (Exception)
        {
            // فشل التحديث: العناصر الحالية بتفضل زي ما هي
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;
            OnPropertyChanged(nameof(ShowLoadingOverlay));
        }
    }

    [RelayCommand]
    private async Task OpenItemAsync(SectionItemVm item)
    {
        // قسم محمي لسه مش متفتح => حوار كلمة السر الأول
        if (item.Kind == "Category" && !await EnsureCategoryUnlockedAsync(item)) return;

        if (item.Kind == "Category")
        {
            await Shell.Current.GoToAsync($"{nameof(CategoryPage)}?id={item.Id}&title={Uri.EscapeDataString(item.Title ?? "")}");
        }
        else if (item.Kind == "Series")
        {
            await Shell.Current.GoToAsync($"{nameof(SeriesDetailPage)}?id={item.Id}&title={Uri.EscapeDataString(item.Title ?? "")}");
        }
        else if (item.Kind == "Movie" && item.DurationSeconds == 0)
        {
            await Shell.Current.GoToAsync($"{nameof(MovieDetailPage)}?id={item.Id}&title={Uri.EscapeDataString(item.Title ?? "")}");
        }
        else if (item.Kind == "StandingsGroup")
        {
            await Shell.Current.GoToAsync($"{nameof(StandingsPage)}?id={item.Id}&title={Uri.EscapeDataString(item.Title ?? "")}");
        }
        else if (item.Kind == "PlayerRankingGroup")
        {
            await Shell.Current.GoToAsync($"{nameof(PlayerRankingPage)}?id={item.Id}&title={Uri.EscapeDataString(item.Title ?? "")}");
        }
        else if (item.Kind == "Match")
        {
            await Shell.Current.GoToAsync($"{nameof(MatchDetailPage)}?id={item.Id}");
        }
        else if (item.HasBody)
        {
            // The item is handed over through the custom item navigation service's Pending slot
            // before the route is pushed.
            _customItemNavigation.Pending = item;
            await Shell.Current.GoToAsync("CustomItemDetailPage");
        }
        else if (item.Play != null)
        {
            if (item.IsUnderMaintenance)
            {
                var page = Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault()?.Page;
                if (page != null)
                    await page.DisplayAlert(null, "القناة دي تحت الصيانة دلوقتي، جرّب تاني بعدين", "تمام");
                return;
            }
            // The resume position is passed on as a task rather than awaited here, and
            // non-seekable content always starts at 0.
            var resume = item.Play.IsSeekable
                ? _watchProgress.GetResumePositionAsync(item.Play.ContentType, item.Play.ContentId)
                : Task.FromResult(0);
            await _playerLauncher.LaunchAsync(item.Title, item.Play.ContentType, item.Play.ContentId,
                item.Play.IsSeekable, resume);
        }
    }

    /// <summary>
    /// This generated hook runs when the SearchQuery setter changes the value; it raises
    /// HasSearchQuery and refilters.
    /// </summary>
    partial void OnSearchQueryChanged(string value)
    {
        OnPropertyChanged(nameof(HasSearchQuery));
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        IEnumerable<SectionItemVm> q = _allItems;
        if (HasSearchQuery)
        {
            // The match is a trimmed, case-insensitive substring test, so "  news " matches a
            // title "Sports NEWS".
            var query = SearchQuery.Trim();
            q = q.Where(i => i.Title.Contains(query, StringComparison.OrdinalIgnoreCase));
        }
        var filtered = q.ToList();
        // The count is stored before the collections are replaced, so HasNothing and
        // HasNoSearchResults, raised below, read the new count.
        _visibleCount = filtered.Count;
        if (IsPosterGrid)
        {
            PosterItems.ReplaceAll(filtered);
            // The other collection is emptied so that a switch of layout leaves no stale items
            // behind.
            if (Items.Count > 0) Items.Clear();
        }
        else
        {
            Items.ReplaceAll(filtered);
            if (PosterItems.Count > 0) PosterItems.Clear();
        }
        OnPropertyChanged(nameof(HasNothing));
        OnPropertyChanged(nameof(HasNoSearchResults));
    }
}
