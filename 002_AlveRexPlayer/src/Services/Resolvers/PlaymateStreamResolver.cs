using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Playmate watch links (/watch/{id}): the stream API (<c>/api/stream/{id}</c>) answers the HLS;
/// the site root is the referer.
/// </summary>
public sealed class PlaymateStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, CancellationToken ct)
    {
        var root = OriginOf(url) + "/";
        var id = new Uri(url).Segments[^1].Trim('/');
        var json = await GetJsonAsync(http, $"{root}api/stream/{Uri.EscapeDataString(id)}", null, url, ct);
        return json?["hls"]?.GetValue<string>() is { Length: > 0 } hls ? new ResolvedStream(Absolute(url, hls), "hls", DefaultUserAgent, root) : null;
    }
}
