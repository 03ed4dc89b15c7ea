using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// AlooyTV: download links (/download?link=…) carry the file address in base64, decoded here
/// without a request; watch pages (/watch/…) give their player's HLS.
/// </summary>
public sealed class AlooyTvStreamResolver(HttpClient http)
{
    public static bool IsDownloadLinkUrl(string? url, string? hosts) =>
        IsOnHosts(url, hosts, "/download") && Regex.IsMatch(url!, @"[?&](?:link|url)=");

    public static string? TryDecodeDownloadLink(string? url, string? hosts)
    {
        if (!IsDownloadLinkUrl(url, hosts)) return null;
        var value = Uri.UnescapeDataString(Regex.Match(url!, @"[?&](?:link|url)=([^&#]+)").Groups[1].Value);
        var decoded = value.StartsWith("http") ? value : TryBase64(value)?.Trim();
        return Uri.TryCreate(decoded, UriKind.Absolute, out var u) && u.Scheme is "http" or "https" ? decoded : null;
    }

    public static bool IsWatchPageUrl(string? url, string? hosts) => IsOnHosts(url, hosts, "/watch");

    public async Task<string?> ResolveAsync(string url, string? userAgent, string? hosts) =>
        (await ExtractAsync(http, url, userAgent, OriginOf(url) + "/", default, 1, "m3u8"))?.MediaUrl;
}
