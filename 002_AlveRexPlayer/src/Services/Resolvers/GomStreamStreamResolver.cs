using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// GomStream watch pages (watch.php?id=N): the site's link API (<c>/api/get-link.php?id=N</c>)
/// answers the channel's HLS; the player page is searched when it doesn't.
/// </summary>
public sealed class GomStreamStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var id = Regex.Match(url, @"[?&]id=([^&#]+)");
        if (id.Success && await GetJsonAsync(http, $"{OriginOf(url)}/api/get-link.php?id={id.Groups[1].Value}", userAgent, url, ct) is { } json
            && json["link"]?.GetValue<string>() is { Length: > 0 } link)
            return new ResolvedStream(Absolute(url, link), StreamTypeOf(link), userAgent ?? DefaultUserAgent, url, OriginOf(url)) { PageUrl = url };
        return await ExtractAsync(http, url, userAgent, OriginOf(url) + "/", ct);
    }
}
