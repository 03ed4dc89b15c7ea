/*
 * Resolves an episode page through its server options. Options are tried in page order. For each
 * one, the theme's player form is posted and its embed is handed to ExtractAsync. The first embed
 * that yields a stream is returned. If none does, generic extraction runs on the original url.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Drama4All episode pages (DooPlay theme): each server option (<c>data-post</c>, <c>data-nume</c>,
/// <c>data-type</c>) is asked from <c>admin-ajax.php</c> for its embed, whose HLS is taken.
/// </summary>
public sealed class Drama4AllStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, OriginOf(url) + "/", ct);
        if (page is null) return null;
        // Only li tags that carry a data-post attribute are treated as server options.
        foreach (Match option in Regex.Matches(page.Html, @"<li[^>]*data-post[^>]*>"))
        {
            // Missing attributes default to post "", nume "1" and type "movie".
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["action"] = "doo_player_ajax", ["post"] = Attr(option.Value, "data-post") ?? "",
                ["nume"] = Attr(option.Value, "data-nume") ?? "1", ["type"] = Attr(option.Value, "data-type") ?? "movie",
            });
            // The form is posted to the requested url's origin, with the fetched page as referer.
            // A null response or a missing embed_url skips this option.
            var embed = (await GetJsonAsync(http, OriginOf(url) + "/wp-admin/admin-ajax.php", userAgent, page.Url, ct, form))?["embed_url"]?.GetValue<string>();
            // embed_url may be iframe markup or a bare address. Its src attribute is used when
            // present, otherwise the whole value.
            var embedUrl = embed is null ? null : Attr(embed, "src") ?? embed;
            // Options run one after another, each with its own network calls, so the total time
            // grows with the number of options.
            if (embedUrl is not null && await ExtractAsync(http, Absolute(page.Url, embedUrl), userAgent, page.Url, ct, 1, "m3u8") is { } found)
                return found;
        }
        // The fallback runs with no referer.
        return await ExtractAsync(http, url, userAgent, null, ct, 1, "m3u8");
    }
}
