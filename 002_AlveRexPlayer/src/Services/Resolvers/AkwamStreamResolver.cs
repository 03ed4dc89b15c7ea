/*
 * Resolves a title or watch page to one mp4 file. If the fetched page is not already a watch page
 * but links to one, that link is fetched with the first page as referer. The source tag with the
 * largest numeric size is chosen. If there is none, any mp4 address found in the page is used.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Akwam: a title page links to its watch page; the watch page's <c>&lt;source size="N"&gt;</c>
/// entries are the CDN files, the largest size is taken.
/// </summary>
public sealed class AkwamStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct);
        // The first href containing /watch/, in document order, is used.
        var watch = page is null ? null : Regex.Match(page.Html, @"href=[""']([^""']*/watch/[^""']+)[""']");
        // The fetched page's address is checked, not the requested url.
        if (page is not null && !page.Url.Contains("/watch/") && watch is { Success: true })
            page = await FetchAsync(http, Absolute(page.Url, watch.Groups[1].Value), userAgent, page.Url, ct);
        if (page is null) return null;
        // A missing or non-numeric size counts as 0 and ranks last. OrderByDescending is stable,
        // so ties keep document order.
        var best = Regex.Matches(page.Html, @"<source\b[^>]*>")
            .Select(m => (Src: Attr(m.Value, "src"), Size: int.TryParse(Attr(m.Value, "size"), out var s) ? s : 0))
            .Where(s => s.Src is not null).OrderByDescending(s => s.Size).Select(s => s.Src).FirstOrDefault()
            ?? FindMediaUrl(page.Html, page.Url, "mp4");
        // The referer is the origin of the final page, not its full address.
        return best is null ? null : new ResolvedStream(Absolute(page.Url, best), "mp4", userAgent ?? DefaultUserAgent, OriginOf(page.Url) + "/");
    }
}
