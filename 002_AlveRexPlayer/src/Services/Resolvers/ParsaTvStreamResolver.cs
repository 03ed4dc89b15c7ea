using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// ParsaTV channel pages (/channel/…): the HLS of the page's player (<c>data-src</c> or script).
/// </summary>
public sealed class ParsaTvStreamResolver(HttpClient http)
{
    public static bool IsChannelPageUrl(string? url, string? hosts) => IsOnHosts(url, hosts, "/channel");

    public async Task<string?> ResolveAsync(string url, string? userAgent, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/");
        if (page is null) return null;
        var src = Attr(page.Html, "data-src");
        return src is not null && src.Contains(".m3u8") ? Absolute(page.Url, src) : FindMediaUrl(page.Html, page.Url, "m3u8");
    }
}
