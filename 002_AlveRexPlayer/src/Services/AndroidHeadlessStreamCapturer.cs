/*
 * Looks for a playable .m3u8 or .mp4 URL in a page's HTML: it fetches the page with optional
 * User-Agent and Referer headers and matches a regex. If nothing matches, it recurses into each
 * http(s) iframe in document order, depth first, sending the parent page as Referer, and returns
 * the first hit. An HTTP error, non-success status, timeout or cancellation yields null for that
 * page.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace AlveRex.Player.Services;

/// <summary>
/// Reads the page with the given headers and looks for a media URL in it; when there is none it
/// follows the page's iframes (two levels deep), sending the parent page as Referer.
/// </summary>
public partial class AndroidHeadlessStreamCapturer : IHeadlessStreamCapturer
{
    /// <summary>
    /// Pages at depths 0, 1 and 2 are searched for media, but iframes are followed only from depths
    /// 0 and 1.
    /// </summary>
    private const int MaxDepth = 2;
    /// <summary>
    /// A single shared client is used. Its 10-second timeout surfaces as a TaskCanceledException,
    /// which is caught below.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    /// <summary>
    /// Accepts JSON-escaped slashes (\/) and stops lazily at the first .m3u8 or .mp4. It then takes
    /// an optional query string up to a quote, whitespace, angle bracket or parenthesis.
    /// </summary>
    [GeneratedRegex(@"https?:\\?/\\?/[^\s""'<>()]+?\.(?:m3u8|mp4)(?:\?[^\s""'<>()]*)?", RegexOptions.IgnoreCase)]
    private static partial Regex MediaUrl();

    [GeneratedRegex(@"<iframe[^>]+src\s*=\s*[""']([^""']+)[""']", RegexOptions.IgnoreCase)]
    private static partial Regex IframeSrc();

    public Task<string?> CaptureAsync(string pageUrl, string? userAgent, string? referer, CancellationToken ct = default) =>
        CaptureAsync(pageUrl, userAgent, referer, 0, ct);

    private async Task<string?> CaptureAsync(string pageUrl, string? userAgent, string? referer, int depth, CancellationToken ct)
    {
        string html;
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, pageUrl);
            if (!string.IsNullOrWhiteSpace(userAgent)) request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
            if (!string.IsNullOrWhiteSpace(referer)) request.Headers.TryAddWithoutValidation("Referer", referer);
            using var response = await Http.SendAsync(request, ct);
            if (!response.IsSuccessStatusCode) return null;
            html = await response.Content.ReadAsStringAsync(ct);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or InvalidOperationException)
        {
            return null;
        }

        var media = MediaUrl().Match(html);
        // Escaped slashes are turned back into / and HTML entities such as &amp; are decoded
        // before returning.
        if (media.Success)
            return WebUtility.HtmlDecode(media.Value.Replace("\\/", "/"));
        if (depth >= MaxDepth) return null;
        foreach (Match frame in IframeSrc().Matches(html))
        {
            // Relative src values resolve against the current page, and iframes with non-http
            // schemes are skipped.
            if (!Uri.TryCreate(new Uri(pageUrl), WebUtility.HtmlDecode(frame.Groups[1].Value), out var frameUri)
                || (frameUri.Scheme != Uri.UriSchemeHttp && frameUri.Scheme != Uri.UriSchemeHttps))
                continue;
            if (await CaptureAsync(frameUri.AbsoluteUri, userAgent, pageUrl, depth + 1, ct) is { } found)
                return found;
        }
        return null;
    }
}
