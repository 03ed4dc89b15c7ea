using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Mp4Upload files (/{id} or /embed-{id}.html): the embed player's <c>src:</c> mp4, played with
/// the site's root as referer (the CDN checks it).
/// </summary>
public sealed class Mp4UploadStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var id = Regex.Match(new Uri(url).AbsolutePath, @"^/(?:embed-)?(\w+)");
        if (!id.Success) return null;
        var root = OriginOf(url) + "/";
        var page = await FetchAsync(http, $"{root}embed-{id.Groups[1].Value}.html", userAgent, root, ct);
        var media = page is null ? null : FindMediaUrl(page.Html, page.Url, "mp4");
        return media is null ? null : new ResolvedStream(media, "mp4", userAgent ?? DefaultUserAgent, root);
    }
}
