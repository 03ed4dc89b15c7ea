using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Save Files (XFileSharing): a file link (/{code}) is opened as its embed (/e/{code}), whose
/// player <c>sources</c> name the CDN mp4.
/// </summary>
public sealed class SaveFilesStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct)
    {
        var code = Regex.Match(new Uri(url).AbsolutePath, @"^/(?:e/|d/)?(\w+)");
        if (!code.Success) return null;
        var page = await FetchAsync(http, $"{OriginOf(url)}/e/{code.Groups[1].Value}", userAgent, url, ct);
        var media = page is null ? null : FindMediaUrl(page.Html, page.Url, "mp4") ?? Unpack(page.Html).Select(js => FindMediaUrl(js, page.Url, "mp4")).FirstOrDefault(m => m is not null);
        return media is null ? null : new ResolvedStream(media, "mp4", userAgent ?? DefaultUserAgent, OriginOf(url) + "/");
    }
}
