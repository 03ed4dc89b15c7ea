using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// KoraPlus match players: the page takes its server as <c>serv=N</c>; the chosen server's player
/// (direct or framed) gives the HLS.
/// </summary>
public sealed class KoraPlusStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, int server, string? userAgent, CancellationToken ct)
    {
        var withServer = Regex.IsMatch(url, @"[?&]serv=") ? Regex.Replace(url, @"([?&]serv=)\d+", $"${{1}}{server}")
            : url + (url.Contains('?') ? "&" : "?") + $"serv={server}";
        return await ExtractAsync(http, withServer, userAgent, OriginOf(url) + "/", ct, 2, "m3u8");
    }
}
