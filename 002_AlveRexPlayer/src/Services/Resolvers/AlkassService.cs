using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Alkass channels: links <c>alkass://{id}</c> or alkass.net pages with <c>?ch={id}</c>; the live
/// API answers the channel's current HLS.
/// </summary>
public sealed class AlkassService(HttpClient http)
{
    public static bool TryGetChannelId(string? url, out int channelId)
    {
        var m = Regex.Match(url ?? "", @"^alkass://(\d+)|alkass\.net/.*[?&]ch=(\d+)", RegexOptions.IgnoreCase);
        channelId = m.Success ? int.Parse(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value) : 0;
        return m.Success;
    }

    public async Task<string?> GetStreamUrlAsync(int channelId, CancellationToken ct)
    {
        var json = await GetJsonAsync(http, $"https://api.alkass.net/live/channel/{channelId}", DefaultUserAgent, "https://www.alkass.net/", ct);
        return json?["url"]?.GetValue<string>() ?? json?["hls"]?.GetValue<string>();
    }
}
