using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Elahmad's Glarb links: the link answers either the HLS master itself (its final address is
/// playable) or a page naming it.
/// </summary>
public sealed class ElahmadStreamResolver(HttpClient http)
{
    public static bool IsGlarbUrl(string? url) => Uri.TryCreate(url, UriKind.Absolute, out var u) && u.Host.Contains("glarb", StringComparison.OrdinalIgnoreCase);

    public async Task<string?> ResolveMasterUrlAsync(string url, string? userAgent, string? referer)
    {
        var page = await FetchAsync(http, url, userAgent, referer ?? "https://www.elahmad.com/");
        if (page is null) return null;
        return page.Html.TrimStart().StartsWith("#EXTM3U") ? page.Url : FindMediaUrl(page.Html, page.Url, "m3u8");
    }
}
