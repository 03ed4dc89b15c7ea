using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Quotarevival live pages: the player iframe's HLS. Makes its own client (plain transient).
/// </summary>
public sealed class QuotarevivalStreamResolver
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? hosts) =>
        ExtractAsync(Http, url, userAgent, OriginOf(url) + "/", default, 2, "m3u8");
}
