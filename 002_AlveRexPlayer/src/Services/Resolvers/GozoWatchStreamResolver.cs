using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// GozoWatch channel pages: the player iframe (two levels at most) gives the HLS; the player's
/// site root is the referer.
/// </summary>
public sealed class GozoWatchStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts) =>
        await ExtractAsync(http, url, userAgent, OriginOf(url) + "/", ct, 2, "m3u8") is { } found
            ? found with { Referer = OriginOf(found.PageUrl!) + "/" }
            : null;
}
