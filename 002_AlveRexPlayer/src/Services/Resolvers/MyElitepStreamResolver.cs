using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// MyElitep video pages: the mp4 of the page's player (<c>&lt;source&gt;</c> or <c>file:</c>),
/// played without referer or origin.
/// </summary>
public sealed class MyElitepStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts) =>
        await ExtractAsync(http, url, userAgent, null, ct, 1, "mp4") is { } s ? s with { Referer = null, Origin = null } : null;
}
