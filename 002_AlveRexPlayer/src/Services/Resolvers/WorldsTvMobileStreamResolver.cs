/*
 * Fetches a channel page with the default user agent and returns the src of its first source tag,
 * or any m3u8 address in the page. The result is made absolute against the page address.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// WorldsTV mobile channel pages (/channel/…), fetched as a phone browser: the page's
/// <c>&lt;source&gt;</c> HLS.
/// </summary>
public sealed class WorldsTvMobileStreamResolver(HttpClient http)
{
    public static bool IsChannelPageUrl(string? url, string? hosts) => IsOnHosts(url, hosts, "/channel");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? hosts)
    {
        // The default user agent is always sent, and the site origin is the referer.
        var page = await FetchAsync(http, url, DefaultUserAgent, OriginOf(url) + "/");
        if (page is null) return null;
        // Only the first source tag is read, matched in any case.
        var source = Regex.Match(page.Html, @"<source\b[^>]*>", RegexOptions.IgnoreCase);
        var media = (source.Success ? Attr(source.Value, "src") : null) ?? FindMediaUrl(page.Html, page.Url, "m3u8");
        return media is null ? null : FromPage(Absolute(page.Url, media), page, DefaultUserAgent);
    }
}
