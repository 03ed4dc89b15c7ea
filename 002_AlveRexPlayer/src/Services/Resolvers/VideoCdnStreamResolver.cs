using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// VideoCDN players: the page's hidden <c>#files</c> value is a JSON map of translations to
/// <c>[quality]//cdn/file.mp4 or …</c> lists; the highest quality of the first translation is played.
/// </summary>
public sealed class VideoCdnStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "videocdn.tv svetacdn.in videocdn.so");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct);
        var files = page is null ? null : Regex.Match(page.Html, @"id=[""']files[""'][^>]*value=[""']([^""']+)[""']");
        if (files is not { Success: true }) return page is null ? null : FindMediaUrl(page.Html, page.Url) is { } m ? FromPage(m, page, userAgent) : null;
        var list = ParseJson(System.Net.WebUtility.HtmlDecode(files.Groups[1].Value))?.AsObject().Select(t => t.Value?.GetValue<string>()).FirstOrDefault(v => v is not null);
        var best = list is null ? null : Regex.Matches(list, @"\[(\d+)p?\]([^,\[\s]+)").OrderByDescending(q => int.Parse(q.Groups[1].Value)).FirstOrDefault();
        if (best is null) return null;
        var media = Absolute(page!.Url, best.Groups[2].Value);
        return new ResolvedStream(media, StreamTypeOf(media), userAgent ?? DefaultUserAgent, page.Url, OriginOf(page.Url));
    }
}
