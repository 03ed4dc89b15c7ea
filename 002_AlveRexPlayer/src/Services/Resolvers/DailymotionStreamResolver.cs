using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Dailymotion videos (dailymotion.com/video/{id}, dai.ly/{id}): the player metadata API's
/// <c>qualities.auto</c> HLS, with the cookies the API set (the CDN checks them).
/// </summary>
public sealed class DailymotionStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "dailymotion.com dai.ly");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct = default)
    {
        var id = Regex.Match(url, @"(?:/video/|dai\.ly/|[?&]video=)([a-zA-Z0-9]+)");
        if (!id.Success) return null;
        var page = await FetchAsync(http, $"https://www.dailymotion.com/player/metadata/video/{id.Groups[1].Value}", userAgent, "https://www.dailymotion.com/", ct);
        var media = ParseJson(page?.Html)?["qualities"]?["auto"]?[0]?["url"]?.GetValue<string>();
        return media is null ? null : new ResolvedStream(media, "hls", userAgent ?? DefaultUserAgent, "https://www.dailymotion.com/", "https://www.dailymotion.com", page!.Cookie);
    }
}
