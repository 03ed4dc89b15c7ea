/*
 * Scans a fetched video page for quoted JSON keys in a fixed order and returns the first match as
 * an mp4 stream.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Facebook video pages (facebook.com, fb.watch): the HD, then SD, progressive mp4 address in the
/// page's JSON.
/// </summary>
public sealed class FacebookVideoStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "facebook.com fb.watch fb.com");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct)
    {
        // The page is fetched with no referer.
        var page = await FetchAsync(http, url, userAgent, null, ct);
        if (page is null) return null;
        // HD keys come before SD keys, so HD wins when the page has both.
        foreach (var key in new[] { "browser_native_hd_url", "playable_url_quality_hd", "browser_native_sd_url", "playable_url", "hd_src", "sd_src" })
        {
            var m = Regex.Match(page.Html, $@"""{key}""\s*:\s*""([^""]+)""");
            if (m.Success)
                return new ResolvedStream(Regex.Unescape(m.Groups[1].Value), "mp4", userAgent ?? DefaultUserAgent, "https://www.facebook.com/");
        }
        return null;
    }
}
