using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Wecima watch pages (/watch/…): the servers list (<c>data-url</c> buttons) is tried in order
/// for its HLS; the server page is the media referer.
/// </summary>
public sealed class WecimaStreamResolver(HttpClient http)
{
    public static bool IsWatchPageUrl(string? url, string? hosts) => IsOnHosts(url, hosts, "/watch");

    public async Task<ResolvedStream?> ResolvePageAsync(string url, string? userAgent, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/");
        if (page is null) return null;
        foreach (Match server in Regex.Matches(page.Html, @"data-url\s*=\s*[""']([^""']+)[""']").Take(6))
            if (await ExtractAsync(http, Absolute(page.Url, server.Groups[1].Value), userAgent, page.Url, default, 1, "m3u8") is { } found)
                return found;
        return null;
    }
}
