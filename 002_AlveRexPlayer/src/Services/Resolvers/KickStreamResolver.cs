/*
 * Takes a channel name from the url and asks the channel API for its playback address, which is
 * returned as HLS.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Kick channels (kick.com/{channel}): the channel API's <c>playback_url</c> while live.
/// </summary>
public sealed class KickStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "kick.com");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct)
    {
        // Segment 1 is the first path segment: "/somechannel/" gives "somechannel". The root path
        // gives null.
        var slug = new Uri(url).Segments.ElementAtOrDefault(1)?.Trim('/');
        if (string.IsNullOrEmpty(slug)) return null;
        var json = await GetJsonAsync(http, $"https://kick.com/api/v2/channels/{slug}", userAgent, "https://kick.com/", ct,
            headers: new Dictionary<string, string> { ["Accept"] = "application/json" });
        // A missing or empty playback_url gives null.
        return json?["playback_url"]?.GetValue<string>() is { Length: > 0 } media
            ? new ResolvedStream(media, "hls", userAgent ?? DefaultUserAgent, "https://kick.com/")
            : null;
    }
}
