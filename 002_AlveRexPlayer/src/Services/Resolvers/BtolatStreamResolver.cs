using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Btolat match pages: each server button (<c>data-url</c>/<c>data-embed</c>) or iframe is an
/// embed; embeds whose stream is found come first, the rest are returned as embed pages.
/// </summary>
public sealed class BtolatStreamResolver(HttpClient http)
{
    public static bool IsSupportedPageUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<IReadOnlyList<ResolvedStream>> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct);
        if (page is null) return [];
        var servers = Regex.Matches(page.Html, @"data-(?:url|embed|src)\s*=\s*[""']([^""']+)[""']", RegexOptions.IgnoreCase)
            .Select(m => Absolute(page.Url, m.Groups[1].Value)).Concat(FindIframes(page.Html, page.Url)).Distinct().ToList();
        var found = new List<ResolvedStream>();
        foreach (var server in servers)
            if (await ExtractAsync(http, server, userAgent, page.Url, ct, 1) is { } stream)
                found.Add(stream with { Referer = server });
        return [.. found, .. servers.Where(s => found.All(f => f.PageUrl != s && f.Referer != s)).Select(s => new ResolvedStream(s, "embed", userAgent, page.Url) { PageUrl = s })];
    }
}
