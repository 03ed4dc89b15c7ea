/*
 * Reads a channel id from the link, asks the same origin's api/channel endpoint for JSON, and
 * builds the stream from its stream_url and optional headers object.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// WideIPTV channel links (/channel/{id}): the panel's JSON API gives the stream address and the
/// headers it must be played with.
/// </summary>
public sealed class WideIptvStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        // The id is the last path segment with slashes trimmed, so /channel/42/ gives 42.
        var id = new Uri(url).Segments[^1].Trim('/');
        var json = await GetJsonAsync(http, $"{OriginOf(url)}/api/channel/{Uri.EscapeDataString(id)}", userAgent, url, ct);
        var media = json?["stream_url"]?.GetValue<string>();
        if (string.IsNullOrWhiteSpace(media)) return null;
        var headers = json!["headers"];
        // A header from the JSON wins; otherwise the caller's or default user agent, the origin
        // plus slash as referer, and the bare origin are used.
        return new ResolvedStream(Absolute(url, media), StreamTypeOf(media),
            headers?["User-Agent"]?.GetValue<string>() ?? userAgent ?? DefaultUserAgent,
            headers?["Referer"]?.GetValue<string>() ?? OriginOf(url) + "/",
            headers?["Origin"]?.GetValue<string>() ?? OriginOf(url));
    }
}
