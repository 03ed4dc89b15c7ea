/*
 * Fetches social streams from SocialStreamsService, filtered by platform when one is chosen, and
 * wraps each DTO in a read-only item that works out its card image, badge colors and opacity.
 * OpenStreamAsync passes the chosen item to PlayerLauncher. SelectPlatformAsync sets
 * SelectedPlatform and then calls LoadAsync. LoadAsync uses IsBusy to block overlapping loads and
 * runs again if the selection changed in the meantime.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Services;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// Read-only snapshot of one stream DTO: the constructor sets every value once, so a refreshed list
/// needs new instances.
/// </summary>
public class SocialStreamItemVm
{
    public int Id { get; }
    public string Title { get; }
    public string AuthorName { get; }
    public string? AuthorAvatar { get; }
    public string? ThumbnailUrl { get; }
    public string Platform { get; }
    public string StreamUrl { get; }
    public string? SourceUrl { get; }
    public string? Category { get; }
    public int ViewerCount { get; }
    public bool IsLive { get; }

    // الصورة المعروضة في الكرت:
    // إذا LIVE: نعرض الثمبنيل — إذا OFFLINE أو لا يوجد ثمبنيل: نعرض الصورة الشخصية
    public string? DisplayImageUrl => (IsLive && !string.IsNullOrWhiteSpace(ThumbnailUrl))
        ? ThumbnailUrl
        : string.IsNullOrWhiteSpace(AuthorAvatar) ? ThumbnailUrl : AuthorAvatar;

    /// <summary>
    /// When the stream is offline and has no avatar, DisplayImageUrl falls back to ThumbnailUrl,
    /// which may also be blank; then HasDisplayImage is false and HasNoDisplayImage is true.
    /// </summary>
    public bool HasDisplayImage  => !string.IsNullOrWhiteSpace(DisplayImageUrl);
    public bool HasNoDisplayImage => string.IsNullOrWhiteSpace(DisplayImageUrl);

    // للاستخدام في بعض الحالات الخاصة إذا احتجنا للمرئيات بشكل مباشر
    public bool HasPoster    => !string.IsNullOrWhiteSpace(ThumbnailUrl);
    public bool HasNoPoster  => string.IsNullOrWhiteSpace(ThumbnailUrl);
    public bool HasAvatar    => !string.IsNullOrWhiteSpace(AuthorAvatar);

    // ألوان سريعة للمنصات
    public string PlatformBadgeColor => Platform switch
    {
        "Kick"    => "#53fc18", // أخضر كيك
        "Twitch"  => "#9146ff", // بنفسجي تويتش
        "YouTube" => "#ff0000", // أحمر يوتيوب
        "TikTok"  => "#00f2fe", // سماوي تيك توك
        _         => "#00f2fe"
    };

    public string PlatformTextColor => Platform == "Kick" ? "#000000" : "#ffffff";

    // حالة البث الحقيقية مصدرها API فقط
    public string StatusBadgeText  => IsLive ? "🔴 مباشر LIVE" : "⚪ غير متاح OFFLINE";
    public string StatusBadgeColor => IsLive ? "#dc2626" : "#334155";
    public string StatusTextColor  => "#ffffff";

    // شفافية الكرت عند عدم البث (تصغير ثلاثة أرباع بصرياً)
    public double CardOpacity => IsLive ? 1.0 : 0.75;

    public SocialStreamItemVm(SocialStreamDto dto)
    {
        Id = dto.Id;
        Title = dto.Title;
        AuthorName = dto.AuthorName;
        AuthorAvatar = dto.AuthorAvatar;
        ThumbnailUrl = dto.ThumbnailUrl;
        Platform = dto.Platform;
        StreamUrl = dto.StreamUrl;
        SourceUrl = dto.SourceUrl;
        Category = dto.Category;
        ViewerCount = dto.ViewerCount;
        IsLive = dto.IsLive;
    }
}

public partial class SocialStreamsViewModel : ObservableObject
{
    private readonly SocialStreamsService _service;
    private readonly PlayerLauncher _playerLauncher;

    /// <summary>
    /// The first entry means all platforms, and LoadAsync turns it into a null filter; the other
    /// entries go to the service exactly as written.
    /// </summary>
    public ObservableCollection<string> Platforms { get; } = new()
    {
        "الكل",
        "Kick",
        "Twitch",
        "YouTube",
        "TikTok"
    };

    public ObservableCollection<SocialStreamItemVm> Streams { get; } = new();

    [ObservableProperty]
    private bool isBusy;

    [ObservableProperty]
    private string selectedPlatform = "الكل";

    /// <summary>
    /// This value comes from IsBusy and Streams, so nothing raises its change automatically;
    /// LoadAsync raises it by hand before and after each fetch.
    /// </summary>
    public bool HasNoStreams => !IsBusy && Streams.Count == 0;

    public SocialStreamsViewModel(SocialStreamsService service, PlayerLauncher playerLauncher)
    {
        _service = service;
        _playerLauncher = playerLauncher;
        
        // This equals the field initializer, so the generated setter sees no change and raises no
        // notification.
        SelectedPlatform = "الكل";
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Overlapping loads are dropped. A platform picked mid-load is fetched once this load ends.
        if (IsBusy) return;
        // The selection is captured before the await, so the end of the load can tell whether
        // SelectPlatformAsync changed it while this call held IsBusy.
        var requested = SelectedPlatform;

        IsBusy = true;
        OnPropertyChanged(nameof(HasNoStreams));

        try
        {
            var platform = SelectedPlatform == "الكل" ? null : SelectedPlatform;
            var dtos = await _service.GetStreamsAsync(platform);

            Streams.ReplaceAll(dtos.Select(dto => new SocialStreamItemVm(dto)).ToList());
        }
        catch
        {
        }
        finally
        {
            // Any exception from the fetch is swallowed, and Streams keeps its previous items;
            // IsBusy is still cleared here so later loads are not blocked.
            IsBusy = false;
            OnPropertyChanged(nameof(HasNoStreams));
        }
        // Example: a load for Kick starts, then the user picks Twitch, and the nested LoadAsync
        // returns early because IsBusy is set; here requested is Kick but the selection is Twitch,
        // so Twitch is fetched.
        if (SelectedPlatform != requested) await LoadAsync();
    }

    [RelayCommand]
    private async Task SelectPlatformAsync(string platform)
    {
        // Picking the platform that is already selected does not fetch again.
        if (SelectedPlatform == platform) return;
        SelectedPlatform = platform;
        await LoadAsync();
    }

    [RelayCommand]
    private async Task OpenStreamAsync(SocialStreamItemVm item)
    {
        if (item == null) return;

        // 1. إذا كان رابط البث من نوع m3u8 نشغله مباشرة
        if (!string.IsNullOrWhiteSpace(item.StreamUrl) && item.StreamUrl.Contains(".m3u8", StringComparison.OrdinalIgnoreCase))
        {
            // Contains finds .m3u8 anywhere in the URL, so a link with a query string after the
            // extension still takes this direct path.
            await _playerLauncher.LaunchDirectUrlAsync(item.Title, item.StreamUrl);
            return;
        }

        // 2. وإلا نشغل رابط المصدر أو رابط البث، وإن لم يوجد أي منهما نشغله عبر المعرّف
        var url = !string.IsNullOrWhiteSpace(item.SourceUrl) ? item.SourceUrl : item.StreamUrl;
        // SourceUrl is preferred over StreamUrl; the launcher gets the item Id and the
        // "SocialStream" string only when both are blank.
        if (!string.IsNullOrWhiteSpace(url))
        {
            await _playerLauncher.LaunchDirectUrlAsync(item.Title, url);
        }
        else
        {
            await _playerLauncher.LaunchAsync(item.Title, "SocialStream", item.Id, false, 0);
        }
    }
}
