/*
 * Resolves an embed through the site's source API. The last path segment is posted as the id to
 * the API. The file of the last entry in the returned data becomes the stream. If the response is
 * unsuccessful or incomplete, generic extraction runs on the embed url.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// EpiEmbeds embeds (/v/{id}, /e/{id}): the site's source API (<c>POST /api/source/{id}</c>)
/// lists the files by quality; the last (highest) is played.
/// </summary>
public sealed class EpiEmbedsStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var origin = OriginOf(url);
        // For example, "/v/abc/" has a last segment of "abc/", which is trimmed to "abc".
        var id = new Uri(url).Segments[^1].Trim('/');
        // The form sends r as empty and d as the embed's host, with the embed url as referer.
        var json = await GetJsonAsync(http, $"{origin}/api/source/{id}", userAgent, url, ct,
            new FormUrlEncodedContent(new Dictionary<string, string> { ["r"] = "", ["d"] = new Uri(url).Host }));
        // A file is read only when success is true. Any missing step in the chain gives null and
        // leads to the fallback.
        var file = json?["success"]?.GetValue<bool>() == true ? json["data"]?.AsArray().LastOrDefault()?["file"]?.GetValue<string>() : null;
        // The fallback runs with no referer.
        if (file is null) return await ExtractAsync(http, url, userAgent, null, ct, 1);
        var media = Absolute(url, file);
        // The stream type comes from the address. The embed url is the referer and PageUrl; its
        // origin is the origin.
        return new ResolvedStream(media, StreamTypeOf(media), userAgent ?? DefaultUserAgent, url, origin) { PageUrl = url };
    }
}
