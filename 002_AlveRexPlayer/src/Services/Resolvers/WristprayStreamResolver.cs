using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Wristpray live pages: the embed's token endpoint (<c>token.php</c> named in the page script)
/// answers the signed HLS. Makes its own client (plain transient).
/// </summary>
public sealed class WristprayStreamResolver
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? hosts)
    {
        var page = await FetchAsync(Http, url, userAgent, OriginOf(url) + "/");
        if (page is null) return null;
        var tokenCall = Regex.Match(page.Html, @"['""]([^'""]*token\.php[^'""]*)['""]");
        if (!tokenCall.Success) return await ExtractAsync(Http, url, userAgent, OriginOf(url) + "/", default, 1, "m3u8");
        var json = await GetJsonAsync(Http, Absolute(page.Url, tokenCall.Groups[1].Value), userAgent, page.Url);
        return json?["url"]?.GetValue<string>() is { Length: > 0 } media ? FromPage(Absolute(page.Url, media), page, userAgent) : null;
    }
}
