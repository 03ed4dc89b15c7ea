using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// CimaLight watch pages (/watch…): the servers list (<c>data-embed</c>) is tried in order until an
/// embed gives its mp4; the embed page is the media referer.
/// </summary>
public sealed class CimaLightStreamResolver(HttpClient http)
{
    public static bool IsWatchPageUrl(string? url, string? hosts) => IsOnHosts(url, hosts, "/watch");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/");
        if (page is null) return null;
        var embeds = Regex.Matches(page.Html, @"data-embed\s*=\s*[""']([^""']+)[""']").Select(m => Absolute(page.Url, m.Groups[1].Value))
            .Concat(FindIframes(page.Html, page.Url));
        foreach (var embed in embeds.Distinct().Take(5))
            if (await ExtractAsync(http, embed, userAgent, page.Url, default, 0, "mp4") is { } found)
                return found;
        return null;
    }
}
