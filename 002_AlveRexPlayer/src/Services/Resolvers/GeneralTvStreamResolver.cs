/*
 * Sends one request to the verify link and builds the stream from its JSON answer. The answer can
 * set the stream's type, user agent and referer, and can carry DRM data.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// "/live/verify" links of general TV panels: the verify call answers the stream, its type and,
/// for DASH, the ClearKey pairs.
/// </summary>
public sealed class GeneralTvStreamResolver(HttpClient http)
{
    /// <summary>
    /// Requires http or https and a path containing "/live/verify" in any case.
    /// </summary>
    public static bool IsSupportedUrl(string? url) =>
        Uri.TryCreate(url, UriKind.Absolute, out var u) && u.Scheme is "http" or "https" && u.AbsolutePath.Contains("/live/verify", StringComparison.OrdinalIgnoreCase);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? referer, CancellationToken ct)
    {
        var json = await GetJsonAsync(http, url, userAgent, referer, ct);
        // "url" is preferred over "stream". A blank value or no answer gives null.
        var media = json?["url"]?.GetValue<string>() ?? json?["stream"]?.GetValue<string>();
        if (string.IsNullOrWhiteSpace(media)) return null;
        // A missing or empty type is passed on as null.
        var type = json!["type"]?.GetValue<string>() is { Length: > 0 } t ? t : null;
        // The server's user_agent and referer override the caller's. The drm object is kept as raw
        // JSON text and is null when absent.
        return new ResolvedStream(Absolute(url, media), type!, json["user_agent"]?.GetValue<string>() ?? userAgent ?? DefaultUserAgent,
            json["referer"]?.GetValue<string>() ?? referer) { DrmClearKeyJson = json["drm"]?.ToJsonString() };
    }
}
