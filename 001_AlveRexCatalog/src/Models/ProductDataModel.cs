using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog.Models;

/// <summary>
/// A clip of a video section as its card shows it: the video, its title and subtitle, and the
/// item's image beside the icon of the platform the video link comes from (Facebook, TikTok or
/// YouTube; none for other links).
/// </summary>
public record ProductDataModel(SectionItemVm Item)
{
    public string DashboardVideo => Item.VideoUrl ?? "";

    public string DiscountAmount => Item.Title;

    public string? DashboardStatus => Item.Subtitle;

    public string? FacebookImageProfile => From("facebook.com", "fb.watch");

    public string? TikTokImageProfile => From("tiktok.com");

    public string? YoutubeProfileImg => From("youtube.com", "youtu.be");

    private string? From(params string[] hosts) =>
        Uri.TryCreate(Item.VideoUrl, UriKind.Absolute, out var uri)
        && hosts.Any(h => uri.Host == h || uri.Host.EndsWith("." + h)) ? Item.ImageUrl : null;
}
