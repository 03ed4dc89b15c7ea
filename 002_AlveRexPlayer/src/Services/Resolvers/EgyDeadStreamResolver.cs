using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// EgyDead watch pages: the servers list appears after posting <c>View=1</c> back to the page;
/// the servers (<c>data-link</c>) are tried in order.
/// </summary>
public sealed class EgyDeadStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct, post: new FormUrlEncodedContent(new Dictionary<string, string> { ["View"] = "1" }));
        if (page is null) return null;
        foreach (Match server in Regex.Matches(page.Html, @"data-link\s*=\s*[""']([^""']+)[""']"))
            if (await ExtractAsync(http, Absolute(page.Url, server.Groups[1].Value), userAgent, page.Url, ct, 1) is { } found)
                return found;
        return null;
    }
}
