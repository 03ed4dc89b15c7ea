using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// man1.ted channel pages: the page embeds a player iframe whose script holds the tokenised HLS
/// address; the player's host is the referer and origin the stream server checks.
/// </summary>
public sealed class Man1tedStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct);
        if (page is null) return null;
        foreach (var player in FindIframes(page.Html, page.Url).Prepend(page.Url).Take(4))
        {
            var playerPage = player == page.Url ? page : await FetchAsync(http, player, userAgent, page.Url, ct);
            if (playerPage is not null && FindMediaUrl(playerPage.Html, playerPage.Url, "m3u8") is { } media)
                return FromPage(media, playerPage, userAgent) with { Referer = OriginOf(playerPage.Url) + "/" };
        }
        return null;
    }
}
