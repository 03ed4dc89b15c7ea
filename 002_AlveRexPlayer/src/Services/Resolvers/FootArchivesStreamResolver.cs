using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// FootArchives match pages: the first half (<c>data-embed</c> link, else the first iframe) is
/// opened with the page's cookies and its stream taken, cookies included.
/// </summary>
public sealed class FootArchivesStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct);
        if (page is null) return null;
        if (FindMediaUrl(page.Html, page.Url) is { } direct) return FromPage(direct, page, userAgent);
        var embed = Attr(page.Html, "data-embed") is { } e ? Absolute(page.Url, e) : FindIframes(page.Html, page.Url).FirstOrDefault();
        return embed is null ? null : await ExtractAsync(http, embed, userAgent, page.Url, ct, 1, origin: OriginOf(page.Url), cookie: page.Cookie);
    }
}
