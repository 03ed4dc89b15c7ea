/*
 * Resolves file-host embeds. The url is rewritten to its embed form and fetched. If the page has a
 * pass_md5 path, that path's response supplies an address prefix, which is completed with a random
 * suffix, token and expiry. Otherwise any media address found in the page is used.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Known file-host embeds: DoodStream-style pages (<c>/pass_md5/…</c> answers the file's base,
/// completed with a random suffix, token and expiry); other known hosts' player sources.
/// </summary>
public sealed class KnownEmbedStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? referer, CancellationToken ct, string? hosts)
    {
        // Every "/d/" or "/f/" in the url becomes "/e/". For example, "/d/abc" gives "/e/abc".
        var page = await FetchAsync(http, Regex.Replace(url, "/[df]/", "/e/"), userAgent, referer, ct);
        if (page is null) return null;
        var pass = Regex.Match(page.Html, @"['""](/pass_md5/[^'""]+)['""]");
        // Without a pass path, the general media search decides the result.
        if (!pass.Success)
            return FindMediaUrl(page.Html, page.Url) is { } media ? FromPage(media, page, userAgent) : null;
        // The pass path is fetched with the embed page as referer and with the page's cookie. Its
        // trimmed body is the prefix.
        var prefix = (await FetchAsync(http, Absolute(page.Url, pass.Groups[1].Value), userAgent, page.Url, ct, cookie: page.Cookie))?.Html.Trim();
        // A prefix that is empty or does not start with "http" ends resolution with null.
        if (string.IsNullOrEmpty(prefix) || !prefix.StartsWith("http")) return null;
        // Ten characters, each drawn from the 62-character alphabet.
        var random = new string(Enumerable.Range(0, 10).Select(_ => "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789"[Random.Shared.Next(62)]).ToArray());
        // The token is the last segment of the pass path.
        var token = pass.Groups[1].Value.Split('/')[^1];
        // The expiry is the current Unix time in milliseconds. The type is forced to mp4 whatever
        // FromPage chose.
        return FromPage($"{prefix}{random}?token={token}&expiry={DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}", page, userAgent) with { StreamType = "mp4" };
    }
}
