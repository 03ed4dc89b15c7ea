using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Aflam4You pages: the embedded player (iframe, two levels at most) gives the HLS; the player's
/// host is referer and origin.
/// </summary>
public sealed class Aflam4YouStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts) =>
        await ExtractAsync(http, url, userAgent, OriginOf(url) + "/", ct, 2, "m3u8") is { } found
            ? found with { Referer = OriginOf(found.PageUrl!) + "/" }
            : null;
}
