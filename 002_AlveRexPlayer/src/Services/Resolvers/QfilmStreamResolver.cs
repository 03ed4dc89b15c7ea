using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Qfilm watch pages (/watch/…): the servers (<c>data-src</c> items, then iframes) are opened in
/// order for their mp4; the server page is the media referer.
/// </summary>
public sealed class QfilmStreamResolver(HttpClient http)
{
    public static bool IsWatchPageUrl(string? url, string? hosts) => IsOnHosts(url, hosts, "/watch");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/");
        if (page is null) return null;
        var servers = Regex.Matches(page.Html, @"<li[^>]*data-src\s*=\s*[""']([^""']+)[""']").Select(m => Absolute(page.Url, m.Groups[1].Value))
            .Concat(FindIframes(page.Html, page.Url)).Distinct();
        foreach (var server in servers.Take(5))
            if (await ExtractAsync(http, server, userAgent, page.Url, default, 0, "mp4") is { } found)
                return found;
        return null;
    }
}
