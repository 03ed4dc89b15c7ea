using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Ruyas channels (<c>ruyas://{channelId}</c>): the Ruyas API (base URL and key from the settings)
/// answers the channel's stream and the user agent it needs.
/// </summary>
public sealed class RuyasStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => url?.StartsWith("ruyas://", StringComparison.OrdinalIgnoreCase) == true;

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? baseUrl, string? key, Action<string>? status)
    {
        var id = url["ruyas://".Length..].Trim('/');
        if (string.IsNullOrWhiteSpace(baseUrl) || id.Length == 0) return null;
        status?.Invoke("جاري طلب رابط القناة...");
        var json = await GetJsonAsync(http, $"{baseUrl.TrimEnd('/')}/api/channels/{Uri.EscapeDataString(id)}/stream?key={Uri.EscapeDataString(key ?? "")}", userAgent, null, ct);
        var media = json?["url"]?.GetValue<string>();
        if (string.IsNullOrWhiteSpace(media)) return null;
        status?.Invoke("جاري تشغيل القناة...");
        return new ResolvedStream(media, "hls", json!["user_agent"]?.GetValue<string>() ?? userAgent ?? DefaultUserAgent);
    }
}
