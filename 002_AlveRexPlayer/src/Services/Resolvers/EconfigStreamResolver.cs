using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Econfig embeds: the player's JSON <c>config</c> object carries the HLS (<c>"hls"</c> or
/// <c>"file"</c>); the embed host is referer and origin.
/// </summary>
public sealed class EconfigStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "econfig.xyz econfig.live");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct);
        if (page is null) return null;
        var config = Regex.Match(page.Html, @"config\s*=\s*(\{.*?\})\s*;", RegexOptions.Singleline);
        var json = config.Success ? ParseJson(config.Groups[1].Value) : null;
        var media = json?["hls"]?.GetValue<string>() ?? json?["file"]?.GetValue<string>() ?? FindMediaUrl(page.Html, page.Url, "m3u8");
        return media is null ? null : FromPage(Absolute(page.Url, media), page, userAgent) with { Referer = OriginOf(page.Url) + "/" };
    }
}
