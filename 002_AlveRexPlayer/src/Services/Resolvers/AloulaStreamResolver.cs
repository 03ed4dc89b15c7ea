using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Aloula live pages (/live/{channel}): the channel's player API answers the HLS address; the page
/// itself is searched when the API has none.
/// </summary>
public sealed class AloulaStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        if (!IsSupportedUrl(url, hosts)) return null;
        var origin = OriginOf(url);
        var channel = new Uri(url).Segments[^1].Trim('/');
        var api = await GetJsonAsync(http, $"{origin}/api/v1/channels/{channel}/player", userAgent, origin + "/", ct);
        var hls = api?["streams"]?["hls"]?.GetValue<string>();
        if (!string.IsNullOrWhiteSpace(hls))
            return new ResolvedStream(Absolute(url, hls), "hls", userAgent ?? DefaultUserAgent, origin + "/");
        return await ExtractAsync(http, url, userAgent, origin + "/", ct, 1, "m3u8");
    }
}
