using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// HyperWatching match pages: the stream pages listed as servers (<c>&lt;a class="server"&gt;</c>
/// links and <c>&lt;option&gt;</c> values), in page order; the caller resolves each page.
/// </summary>
public sealed class HyperWatchingStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<IReadOnlyList<ResolvedStream>> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct);
        if (page is null) return [];
        var links = Regex.Matches(page.Html, @"<a[^>]*class=[""'][^""']*server[^""']*[""'][^>]*>|<option[^>]*value=[""']https?://[^>]*>", RegexOptions.IgnoreCase)
            .Select(m => Attr(m.Value, "href") ?? Attr(m.Value, "value")).OfType<string>()
            .Concat(FindIframes(page.Html, page.Url));
        return [.. links.Select(l => Absolute(page.Url, l)).Distinct().Select(l => new ResolvedStream(l, "embed", userAgent, page.Url) { PageUrl = l })];
    }
}
