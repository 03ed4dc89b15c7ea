/*
 * Turns a Vidmoly link into its embed page, fetches it and takes an m3u8 address from the HTML as
 * an HLS stream, or null.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Vidmoly files (/w/{id} or /embed-{id}.html): the embed's <c>sources: [{file: …m3u8}]</c>,
/// played with the site root as referer.
/// </summary>
public sealed class VidmolyStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? referer, CancellationToken ct, string? hosts)
    {
        // The id is the word characters after an optional w/ or embed- prefix, so /w/ab12 and
        // /embed-ab12.html both give ab12.
        var id = Regex.Match(new Uri(url).AbsolutePath, @"^/(?:w/|embed-)?(\w+)");
        if (!id.Success) return null;
        var root = OriginOf(url) + "/";
        var page = await FetchAsync(http, $"{root}embed-{id.Groups[1].Value}.html", userAgent, referer ?? root, ct);
        var media = page is null ? null : FindMediaUrl(page.Html, page.Url, "m3u8");
        // The site root, not the embed page, is sent as the media referer.
        return media is null ? null : new ResolvedStream(media, "hls", userAgent ?? DefaultUserAgent, root);
    }
}
