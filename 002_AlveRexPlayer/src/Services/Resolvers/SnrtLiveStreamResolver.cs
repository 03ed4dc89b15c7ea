using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// SNRT live channel pages: the player element carries the HLS address in a <c>data-*</c>
/// attribute; older pages have it in the player script.
/// </summary>
public sealed class SnrtLiveStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct);
        if (page is null) return null;
        var media = Attr(page.Html, "data-stream") ?? Attr(page.Html, "data-hls") ?? FindMediaUrl(page.Html, page.Url, "m3u8");
        return media is null ? null : FromPage(Absolute(page.Url, media), page, userAgent) with { Referer = OriginOf(page.Url) + "/" };
    }
}
