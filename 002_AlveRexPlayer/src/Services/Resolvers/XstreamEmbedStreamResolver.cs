using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Xstream embeds (the fallback for econfig links): the page's packed player script holds the
/// HLS. Makes its own client (registered as a plain transient).
/// </summary>
public sealed class XstreamEmbedStreamResolver
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent)
    {
        var page = await FetchAsync(Http, url, userAgent, OriginOf(url) + "/");
        var media = page is null ? null : Unpack(page.Html).Select(js => FindMediaUrl(js, page.Url, "m3u8")).FirstOrDefault(m => m is not null);
        return media is null ? null : FromPage(media, page!, userAgent);
    }
}
