/*
 * Fetches the page with a TikTok referer and scans its JSON for the first key that matches, in a
 * fixed order. The matching value is returned as the stream, with the page's cookie.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// TikTok: a live room's <c>hls_pull_url</c>, else a video's <c>playAddr</c> mp4, from the page's JSON.
/// </summary>
public sealed class TikTokStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "tiktok.com");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct)
    {
        var page = await FetchAsync(http, url, userAgent, "https://www.tiktok.com/", ct);
        if (page is null) return null;
        // The live HLS key comes first, then the video address, then the download address.
        foreach (var key in new[] { "hls_pull_url", "playAddr", "downloadAddr" })
            if (Regex.Match(page.Html, $@"""{key}""\s*:\s*""([^""]+)""") is { Success: true } m)
            {
                var media = Regex.Unescape(m.Groups[1].Value);
                // The type is taken from the address, and the cookie set by the page is passed
                // along with the stream.
                return new ResolvedStream(media, StreamTypeOf(media), userAgent ?? DefaultUserAgent, "https://www.tiktok.com/", CookieHeader: page.Cookie);
            }
        return null;
    }
}
