/*
 * Takes the match id from the url, asks the site's servers API for that match, and returns one HLS
 * stream per server. The streams keep the order of the response.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// GoSport match pages (/match/{id}): the servers API (<c>/api/match/{id}/servers</c>) lists the
/// match's servers by name, in the site's order.
/// </summary>
public sealed class GoSportStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url, string? hosts) => IsOnHosts(url, hosts);

    public async Task<IReadOnlyList<ResolvedStream>> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? hosts)
    {
        // Takes the text after "/match/" up to /, ? or #. For example, "/match/42?x=1" gives "42".
        var id = Regex.Match(url, @"/match/([^/?#]+)");
        if (!id.Success) return [];
        var json = await GetJsonAsync(http, $"{OriginOf(url)}/api/match/{id.Groups[1].Value}/servers", userAgent, url, ct);
        // A response that is not an array gives an empty list. Servers with a blank url are
        // dropped. The caller's user agent is passed unchanged, even when null, and Name may be
        // null.
        return json is System.Text.Json.Nodes.JsonArray servers
            ? [.. servers.Select(s => (Name: s?["name"]?.GetValue<string>(), Url: s?["url"]?.GetValue<string>())).Where(s => !string.IsNullOrWhiteSpace(s.Url))
                .Select(s => new ResolvedStream(Absolute(url, s.Url!), "hls", userAgent, url) { Name = s.Name })]
            : [];
    }
}
