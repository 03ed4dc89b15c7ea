using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Any web page that is not itself a media file: the first HLS address written in the page (or its
/// packed/base64 scripts), else its mp4.
/// </summary>
public sealed class GenericM3u8PageResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) =>
        Uri.TryCreate(url, UriKind.Absolute, out var u) && u.Scheme is "http" or "https"
        && !Regex.IsMatch(u.AbsolutePath, @"\.(m3u8?|mp4|mpd|ts|mkv|webm|mp3|aac|m4a)$", RegexOptions.IgnoreCase);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct = default)
    {
        var page = await FetchAsync(http, url, userAgent, null, ct);
        if (page is null) return null;
        var media = FindMediaUrl(page.Html, page.Url, "m3u8") ?? FindMediaUrl(page.Html, page.Url, "mp4");
        return media is null ? null : FromPage(media, page, userAgent);
    }
}
