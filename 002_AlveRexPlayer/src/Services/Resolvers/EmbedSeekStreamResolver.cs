using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// EmbedSeek embeds: the player script is packed (p,a,c,k,e,d); its unpacked <c>sources</c> hold
/// the stream. The embed page is the referer.
/// </summary>
public sealed class EmbedSeekStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, DefaultUserAgent, OriginOf(url) + "/", ct);
        if (page is null) return null;
        var media = Unpack(page.Html).Select(js => FindMediaUrl(js, page.Url)).FirstOrDefault(m => m is not null) ?? FindMediaUrl(page.Html, page.Url);
        return media is null ? null : FromPage(media, page, DefaultUserAgent);
    }
}
