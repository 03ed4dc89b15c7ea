using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// YouTube live videos: the watch page's <c>hlsManifestUrl</c>. Finished videos have none, so the
/// caller falls back to the embedded player with <see cref="TryExtractVideoId"/>.
/// </summary>
public sealed class YouTubeLiveStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "youtube.com youtu.be youtube-nocookie.com");

    /// <summary>The 11-character id of watch?v=, youtu.be/, /live/, /embed/ and /shorts/ links.</summary>
    public static string? TryExtractVideoId(string? url)
    {
        if (!IsSupportedUrl(url)) return null;
        var m = Regex.Match(url!, @"(?:[?&]v=|youtu\.be/|/live/|/embed/|/shorts/)([A-Za-z0-9_-]{11})");
        return m.Success ? m.Groups[1].Value : null;
    }

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct)
    {
        var id = TryExtractVideoId(url);
        var page = await FetchAsync(http, id is null ? url : $"https://www.youtube.com/watch?v={id}", userAgent, "https://www.youtube.com/", ct,
            headers: new Dictionary<string, string> { ["Accept-Language"] = "en-US,en;q=0.9" });
        var m = page is null ? Match.Empty : Regex.Match(page.Html, @"""hlsManifestUrl""\s*:\s*""([^""]+)""");
        return m.Success ? new ResolvedStream(Regex.Unescape(m.Groups[1].Value), "hls", userAgent ?? DefaultUserAgent, "https://www.youtube.com/") : null;
    }
}
