using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Embeds whose player script is packed (p,a,c,k,e,d): fetched with the caller's referer (these
/// embeds refuse others) and unpacked for the HLS, following one iframe when the page frames it.
/// </summary>
public sealed class PackedHlsStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? referer, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, referer, ct);
        if (page is null) return null;
        var media = Unpack(page.Html).Select(js => FindMediaUrl(js, page.Url, "m3u8")).FirstOrDefault(m => m is not null);
        if (media is not null) return FromPage(media, page, userAgent);
        return FindIframes(page.Html, page.Url).FirstOrDefault() is { } frame ? await ExtractAsync(http, frame, userAgent, page.Url, ct, 0, "m3u8") : null;
    }
}
