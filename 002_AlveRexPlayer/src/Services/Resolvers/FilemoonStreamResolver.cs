using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Filemoon (/e/{id}, /d/{id}): the embed page frames the player, whose packed script holds the
/// HLS. Makes its own client (registered as a plain transient).
/// </summary>
public sealed class FilemoonStreamResolver
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? hosts) =>
        await ExtractAsync(Http, Regex.Replace(url, "/d/", "/e/"), userAgent, OriginOf(url) + "/", default, 1, "m3u8");
}
