using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Vidaraa files (/v/{id}, /f/{id}) are opened as their embed (/e/{id}); the packed player script
/// gives the HLS.
/// </summary>
public sealed class VidaraaStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? referer, CancellationToken ct, string? hosts) =>
        ExtractAsync(http, Regex.Replace(url, "/[vf]/", "/e/"), userAgent, referer ?? OriginOf(url) + "/", ct, 1, "m3u8");
}
