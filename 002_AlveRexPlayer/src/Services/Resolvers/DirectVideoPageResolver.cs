/*
 * Resolves pages whose path names a media file. The page is fetched, and its media address is
 * taken from a tag, a meta property or a general search, in that order. The result is made
 * absolute against the page address.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Pages named after a video file (<c>clip.mp4.html</c>, <c>movie.mkv.php</c>): the page's
/// <c>&lt;video&gt;</c>/<c>&lt;source&gt;</c> src or its <c>og:video</c> meta is the file.
/// </summary>
public sealed class DirectVideoPageResolver(HttpClient http)
{
    /// <summary>
    /// Only http or https qualifies, checked on the path alone and case-insensitively. For example,
    /// "/clip.mp4.html" matches, but "/clip.mp4" and "/clip.html" do not.
    /// </summary>
    public static bool IsSupportedUrl(string? url) =>
        Uri.TryCreate(url, UriKind.Absolute, out var u) && u.Scheme is "http" or "https"
        && Regex.IsMatch(u.AbsolutePath, @"\.(mp4|webm|mkv|m3u8)\.(html?|php)$", RegexOptions.IgnoreCase);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? referer, CancellationToken ct)
    {
        var page = await FetchAsync(http, url, userAgent, referer, ct);
        if (page is null) return null;
        // Finds the first video or source tag that has a src attribute.
        var tag = Regex.Match(page.Html, @"<(?:video|source)\b[^>]*\bsrc\s*=[^>]*>", RegexOptions.IgnoreCase);
        var meta = Regex.Match(page.Html, @"<meta[^>]+property=[""']og:video(?::url)?[""'][^>]*>", RegexOptions.IgnoreCase);
        // Tag src first, then the og:video content, then any media URL found in the page.
        var media = (tag.Success ? Attr(tag.Value, "src") : null) ?? (meta.Success ? Attr(meta.Value, "content") : null) ?? FindMediaUrl(page.Html, page.Url);
        return media is null ? null : FromPage(Absolute(page.Url, media), page, userAgent);
    }
}
