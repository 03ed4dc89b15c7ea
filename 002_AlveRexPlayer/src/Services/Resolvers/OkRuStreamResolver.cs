/*
 * Resolves a video through its embed page. The numeric id is taken from the url, the embed page is
 * fetched, and a JSON string nested inside its data-options attribute is parsed. The HLS manifest,
 * if any, becomes the first stream. The mp4 qualities follow in Qualities order. The first stream
 * is returned with all streams as alternates.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// OK.ru videos: the embed page's <c>data-options</c> metadata lists the HLS manifest and the mp4
/// qualities; the HLS comes first, then the mp4s from the highest.
/// </summary>
public sealed class OkRuStreamResolver(HttpClient http)
{
    /// <summary>
    /// Sort order for quality names. A name not in this list gets index -1 and sorts before "full".
    /// </summary>
    private static readonly string[] Qualities = ["full", "quad", "hd", "sd", "low", "lowest", "mobile"];

    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "ok.ru odnoklassniki.ru");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct)
    {
        // Accepts both "/video/123" and "/videoembed/123".
        var id = Regex.Match(url, @"/video(?:embed)?/(\d+)");
        if (!id.Success) return null;
        // The embed page is always fetched from ok.ru, whichever host the url used.
        var page = await FetchAsync(http, $"https://ok.ru/videoembed/{id.Groups[1].Value}", userAgent, "https://ok.ru/", ct);
        // The attribute is HTML-decoded before parsing, because its JSON is stored entity-encoded.
        var options = page is null ? null : ParseJson(System.Net.WebUtility.HtmlDecode(Attr(page.Html, "data-options") ?? ""));
        // The metadata is a JSON string inside flashvars, so it is parsed a second time.
        var metadata = ParseJson(options?["flashvars"]?["metadata"]?.GetValue<string>());
        if (metadata is null) return null;
        var ua = userAgent ?? DefaultUserAgent;
        var streams = new List<ResolvedStream>();
        if (metadata["hlsManifestUrl"]?.GetValue<string>() is { Length: > 0 } hls) streams.Add(new(hls, "hls", ua, "https://ok.ru/"));
        // OrderBy is stable, so entries with equal ranks keep their order in the response.
        streams.AddRange((metadata["videos"]?.AsArray() ?? []).OrderBy(v => Array.IndexOf(Qualities, v?["name"]?.GetValue<string>()))
            .Select(v => new ResolvedStream(v!["url"]!.GetValue<string>(), "mp4", ua, "https://ok.ru/") { Name = v["name"]?.GetValue<string>() }));
        // The primary stream is also the first of its own alternates.
        return streams.Count == 0 ? null : streams[0] with { AlternateSources = streams };
    }
}
