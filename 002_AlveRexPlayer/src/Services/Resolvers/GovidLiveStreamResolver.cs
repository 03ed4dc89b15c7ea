using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Govid live pages: the player element's <c>data-id</c> names the embed (<c>/embed.php?id=</c>),
/// which is fetched with the page as referer for its HLS.
/// </summary>
public sealed class GovidLiveStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct);
        if (page is null) return null;
        if (FindMediaUrl(page.Html, page.Url, "m3u8") is { } direct) return FromPage(direct, page, userAgent);
        return Attr(page.Html, "data-id") is { } id
            ? await ExtractAsync(http, $"{OriginOf(page.Url)}/embed.php?id={Uri.EscapeDataString(id)}", userAgent, page.Url, ct, 0, "m3u8")
            : null;
    }
}
