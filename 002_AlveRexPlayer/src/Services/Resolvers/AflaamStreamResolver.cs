/*
 * Resolves a film page to its quality variants. The page is fetched with its site origin as
 * referer. If the page has no quality markup of its own, its first iframe is fetched and read
 * instead. Qualities from source tags and from file/label pairs are merged into mp4 streams, each
 * with a height parsed from its label. The tallest variant becomes the primary stream, and every
 * variant is kept as an alternate.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Aflaam film pages: the player's quality list (<c>&lt;source size/label&gt;</c> tags or a
/// <c>[{file, label}]</c> sources array) as variants with their heights.
/// </summary>
public sealed class AflaamStreamResolver(HttpClient http)
{
    /// <summary>
    /// The accepted hosts come from the caller, not from this class.
    /// </summary>
    public static bool IsSupportedPageUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/");
        if (page is null) return null;
        // The iframe is followed only when the page has neither a source tag nor a "file" key. If
        // fetching the iframe yields null, the original page is read.
        var player = FindIframes(page.Html, page.Url).FirstOrDefault() is { } frame && !Regex.IsMatch(page.Html, @"<source\b|""file""\s*:")
            ? await FetchAsync(http, frame, userAgent, page.Url) ?? page : page;
        var ua = userAgent ?? DefaultUserAgent;
        // On source tags, size is preferred over label. In the array, "file" must come directly
        // before "label" to match.
        var variants = Regex.Matches(player.Html, @"<source\b[^>]*>").Select(m => (Src: Attr(m.Value, "src"), Label: Attr(m.Value, "size") ?? Attr(m.Value, "label")))
            .Concat(Regex.Matches(player.Html, @"""file""\s*:\s*""([^""]+)""\s*,\s*""label""\s*:\s*""([^""]*)""").Select(m => (Src: (string?)m.Groups[1].Value, Label: (string?)m.Groups[2].Value)))
            .Where(v => v.Src is not null)
            .Select(v => new ResolvedStream(Absolute(player.Url, v.Src!), "mp4", ua, player.Url)
                { Name = v.Label, Height = Regex.Match(v.Label ?? "", @"\d{3,4}") is { Success: true } h ? int.Parse(h.Value) : 0 }).ToList();
        // MaxBy keeps the first of equal heights, so when no label has a number the first variant
        // wins. Only the returned stream carries PageUrl; the alternates do not.
        return variants.Count == 0 ? null : new ResolvedStream(variants.MaxBy(v => v.Height)!.MediaUrl, "mp4", ua, player.Url) { PageUrl = page.Url, AlternateSources = variants };
    }
}
