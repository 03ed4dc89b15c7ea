using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// CdnLiveTV channel players (?name=…&amp;code=…): the player script's HLS, requested with the
/// player host as referer and origin.
/// </summary>
public sealed class CdnLiveTvStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, CancellationToken ct, string? hosts) =>
        await ExtractAsync(http, url, DefaultUserAgent, OriginOf(url) + "/", ct, 1, "m3u8") is { } found
            ? found with { Referer = OriginOf(found.PageUrl!) + "/", Origin = OriginOf(found.PageUrl!) }
            : null;
}
