/*
 * Fetches the embed page and follows one window.location.href redirect. It then reads the first
 * quoted hls or mp4 value, which is decoded as base64 when it is not an http address. If there is
 * no such value, the general media search is used.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Voe embeds: follows the page's <c>window.location.href</c> redirect, then reads the
/// <c>'hls'</c>/<c>'mp4'</c> entry of its sources (plain or base64).
/// </summary>
public sealed class VoeStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, string? referer, CancellationToken ct, string? hosts)
    {
        var page = await FetchAsync(http, url, userAgent, referer, ct);
        // Only one level of redirect is followed.
        var redirect = page is null ? null : Regex.Match(page.Html, @"window\.location\.href\s*=\s*'([^']+)'");
        if (redirect is { Success: true })
            page = await FetchAsync(http, Absolute(page!.Url, redirect.Groups[1].Value), userAgent, page.Url, ct);
        if (page is null) return null;
        // Either quote style is accepted, around both the key and the value.
        var entry = Regex.Match(page.Html, @"['""](?:hls|mp4)['""]\s*:\s*['""]([^'""]+)['""]");
        var media = entry.Success
            ? (entry.Groups[1].Value.StartsWith("http") ? entry.Groups[1].Value : TryBase64(entry.Groups[1].Value))
            : FindMediaUrl(page.Html, page.Url);
        // The result must be a well-formed absolute URI, otherwise null.
        return media is null || !Uri.IsWellFormedUriString(media, UriKind.Absolute) ? null : FromPage(media, page, userAgent);
    }
}
