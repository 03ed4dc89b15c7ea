using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Pages that frame their player (possibly several levels deep): follows the iframes with the
/// caller's headers and the cookies each page sets, until one holds an HLS address.
/// </summary>
public sealed class UniversalIframeStreamResolver(HttpClient http)
{
    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? referer, string? origin, CancellationToken ct)
    {
        var page = await FetchAsync(http, url, userAgent, referer, ct, origin);
        if (page is null || !FindIframes(page.Html, page.Url).Any()) return null;
        foreach (var frame in FindIframes(page.Html, page.Url).Take(4))
            if (await ExtractAsync(http, frame, userAgent, page.Url, ct, 2, "m3u8", OriginOf(page.Url), page.Cookie) is { } found)
                return found;
        return null;
    }
}
