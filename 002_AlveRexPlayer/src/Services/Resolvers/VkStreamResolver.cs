/*
 * Resolves a video through its external player page. The owner and video ids are taken from the
 * url to build the video_ext.php address. The first HLS entry and the numbered mp4 entries are
 * collected from the page. The first stream is returned with all streams as alternates.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// VK videos (video{oid}_{id}): the <c>video_ext.php</c> player's HLS and <c>urlNNN</c> mp4
/// qualities, HLS first then from the highest quality.
/// </summary>
public sealed class VkStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "vk.com vkvideo.ru vk.ru");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct)
    {
        // For example, "video-123_456" gives oid -123 and id 456. Without a match, the url is
        // fetched as it is.
        var id = Regex.Match(url, @"video(-?\d+)_(\d+)");
        var ext = id.Success ? $"https://vk.com/video_ext.php?oid={id.Groups[1].Value}&id={id.Groups[2].Value}" : url;
        var page = await FetchAsync(http, ext, userAgent, "https://vk.com/", ct);
        if (page is null) return null;
        // Undoes JSON-escaped slashes so that the captured addresses are usable.
        var html = page.Html.Replace("\\/", "/");
        var ua = userAgent ?? DefaultUserAgent;
        // Only the first HLS entry is kept, and it comes before the mp4s.
        var streams = Regex.Matches(html, @"""hls""\s*:\s*""([^""]+)""").Select(m => new ResolvedStream(m.Groups[1].Value, "hls", ua, "https://vk.com/")).Take(1)
            .Concat(Regex.Matches(html, @"""url(\d+)""\s*:\s*""([^""]+)""").OrderByDescending(m => int.Parse(m.Groups[1].Value))
                .Select(m => new ResolvedStream(m.Groups[2].Value, "mp4", ua, "https://vk.com/") { Height = int.Parse(m.Groups[1].Value) })).ToList();
        // The primary stream is also the first of its own alternates.
        return streams.Count == 0 ? null : streams[0] with { AlternateSources = streams };
    }
}
