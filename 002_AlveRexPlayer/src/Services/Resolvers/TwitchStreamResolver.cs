/*
 * Resolves a channel to HLS in two steps. A GraphQL request returns a playback token value and
 * signature for the channel. Both are then put into the usher HLS address.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Twitch channels: a playback access token from Twitch's GraphQL API, then the channel's usher HLS.
/// </summary>
public sealed class TwitchStreamResolver(HttpClient http)
{
    /// <summary>
    /// Sent as the Client-ID header on the GraphQL request.
    /// </summary>
    private const string WebClientId = "kimne78kx3ncx6brgo4mv6wki5h1ko";

    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "twitch.tv");

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct)
    {
        // Uses the first path segment in lowercase: "/SomeName/videos" gives "somename".
        var login = new Uri(url).Segments.ElementAtOrDefault(1)?.Trim('/').ToLowerInvariant();
        if (string.IsNullOrEmpty(login)) return null;
        // Serializes to {"query": ..., "variables": {"l": login}}, with the login bound to $l.
        var query = new { query = "query($l:String!){streamPlaybackAccessToken(channelName:$l,params:{platform:\"web\",playerBackend:\"mediaplayer\",playerType:\"site\"}){value signature}}", variables = new { l = login } };
        // JsonContent.Create sends the query as a JSON body, with the client id header.
        var json = await GetJsonAsync(http, "https://gql.twitch.tv/gql", userAgent, "https://www.twitch.tv/", ct,
            System.Net.Http.Json.JsonContent.Create(query), new Dictionary<string, string> { ["Client-ID"] = WebClientId });
        var token = json?["data"]?["streamPlaybackAccessToken"];
        // Both the value and the signature must be present, otherwise the result is null.
        if (token?["value"]?.GetValue<string>() is not { } value || token["signature"]?.GetValue<string>() is not { } sig) return null;
        // The token value is escaped because it is JSON text. The signature is inserted as it is.
        return new ResolvedStream($"https://usher.ttvnw.net/api/channel/hls/{login}.m3u8?allow_source=true&sig={sig}&token={Uri.EscapeDataString(value)}",
            "hls", userAgent ?? DefaultUserAgent, "https://www.twitch.tv/");
    }
}
