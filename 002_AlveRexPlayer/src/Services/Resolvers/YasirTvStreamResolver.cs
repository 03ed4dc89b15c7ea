using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Yasir TV channel links: the channel API lists its servers; the first is played and the others
/// come back as alternates.
/// </summary>
public sealed class YasirTvStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "yasirtv.com yasir-tv.com yasirtv.net");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? referer, CancellationToken ct)
    {
        var id = Regex.Match(url, @"(?:[?&]id=|/channel/)(\w+)");
        if (!id.Success) return null;
        var origin = OriginOf(url);
        var json = await GetJsonAsync(http, $"{origin}/api/channel/{id.Groups[1].Value}", userAgent, referer ?? origin + "/", ct);
        var servers = json?["servers"]?.AsArray().Select(s => (Name: s?["name"]?.GetValue<string>() ?? "", Url: s?["url"]?.GetValue<string>()))
            .Where(s => !string.IsNullOrWhiteSpace(s.Url)).ToList() ?? [];
        if (servers.Count == 0) return null;
        var ua = json!["user_agent"]?.GetValue<string>() ?? userAgent ?? DefaultUserAgent;
        return new ResolvedStream(servers[0].Url!, "hls", ua, origin + "/", origin)
        {
            AlternateSources = servers.Skip(1).Select(s => new ResolvedStream(s.Url!, "hls", ua, origin + "/", origin) { Name = s.Name }).ToList(),
        };
    }
}
