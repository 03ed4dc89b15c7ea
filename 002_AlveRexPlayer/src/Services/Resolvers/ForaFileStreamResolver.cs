using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// ForaFile file pages (XFileSharing): the mp4 is on the page, or behind its download form, which
/// is submitted as the browser would. Makes its own client (registered as a plain transient).
/// </summary>
public sealed class ForaFileStreamResolver
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(Http, url, userAgent, null, ct);
        if (page is null) return null;
        var media = FindMediaUrl(page.Html, page.Url, "mp4|mkv");
        if (media is null && await PostFormAsync(Http, page, userAgent, ct) is { } download)
            media = FindMediaUrl(download.Html, download.Url, "mp4|mkv");
        return media is null ? null : new ResolvedStream(media, "mp4", userAgent ?? DefaultUserAgent, page.Url);
    }
}
