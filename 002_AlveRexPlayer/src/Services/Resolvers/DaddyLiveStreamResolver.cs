/*
 * Resolves a live stream page to HLS. The page is fetched with the caller's headers. An m3u8
 * address in the page itself is used directly. Otherwise a player iframe is chosen and handed to
 * ExtractAsync. Whatever is found gets its referer and origin rewritten to the origin of the page
 * it came from.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// DaddyLive stream pages (stream-{id}.php): the page's player iframe, then its player script's
/// HLS; the player host is referer and origin.
/// </summary>
public sealed class DaddyLiveStreamResolver(HttpClient http)
{
    /// <summary>
    /// Unlike most resolvers here, the host list is fixed in code.
    /// </summary>
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "daddylive.mp daddylive.dad dlhd.sx dlhd.so thedaddy.to daddylivehd.sx");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? referer, string? origin, string? cookie, CancellationToken ct)
    {
        // Without a caller referer, the page's own origin plus "/" is sent.
        var page = await FetchAsync(http, url, userAgent, referer ?? OriginOf(url) + "/", ct, origin, cookie);
        if (page is null) return null;
        // An iframe whose address contains "stream" or "premium" is preferred. Otherwise the first
        // iframe is taken, or null if there is none.
        var player = FindIframes(page.Html, page.Url).FirstOrDefault(f => f.Contains("stream") || f.Contains("premium")) ?? FindIframes(page.Html, page.Url).FirstOrDefault();
        var found = FindMediaUrl(page.Html, page.Url, "m3u8") is { } direct ? FromPage(direct, page, userAgent)
            : player is null ? null : await ExtractAsync(http, player, userAgent, page.Url, ct, 1, "m3u8", OriginOf(page.Url), page.Cookie ?? cookie);
        // The referer is the origin with a trailing slash; the origin is the same value without
        // the slash.
        return found is null ? null : found with { Referer = OriginOf(found.PageUrl!) + "/", Origin = OriginOf(found.PageUrl!) };
    }
}
