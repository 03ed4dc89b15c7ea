using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// QanwatLive channel pages (/channel/…): the player iframe holds the HLS; the player page is the
/// media referer.
/// </summary>
public sealed class QanwatLiveStreamResolver(HttpClient http)
{
    public static bool IsChannelPageUrl(string? url, string? hosts) => IsOnHosts(url, hosts, "/channel");

    public async Task<ResolvedStream?> ResolvePageAsync(string url, string? userAgent, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/");
        if (page is null) return null;
        foreach (var frame in FindIframes(page.Html, page.Url).Take(3))
            if (await ExtractAsync(http, frame, userAgent, page.Url, default, 0, "m3u8") is { } found)
                return found;
        return FindMediaUrl(page.Html, page.Url, "m3u8") is { } media ? FromPage(media, page, userAgent) : null;
    }
}
