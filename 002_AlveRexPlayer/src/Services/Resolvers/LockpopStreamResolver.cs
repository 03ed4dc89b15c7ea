using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// LockPop pages: a "continue" gate form is submitted first when the page shows no stream; the
/// stream is then in the player script (often base64). Makes its own client (plain transient).
/// </summary>
public sealed class LockpopStreamResolver
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? hosts)
    {
        var page = await FetchAsync(Http, url, userAgent, OriginOf(url) + "/");
        if (page is not null && FindMediaUrl(page.Html, page.Url, "m3u8") is null && page.Html.Contains("<form", StringComparison.OrdinalIgnoreCase))
            page = await PostFormAsync(Http, page, userAgent);
        return page is not null && FindMediaUrl(page.Html, page.Url, "m3u8") is { } media ? FromPage(media, page, userAgent) : null;
    }
}
