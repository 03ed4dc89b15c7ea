using System.Net.Http.Json;
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Yacine TV channels (<c>yacine://channel/{id}</c> or a link on the API base): the channel API
/// answers JSON, or base64 text XOR-ed with the secret key, listing the channel's servers. Without
/// an API base the base is read from the app's Firebase Remote Config (<see cref="ConfigureFirebase"/>).
/// </summary>
public sealed class YacineStreamResolver(HttpClient http)
{
    private static (string ApiKey, string ProjectId, string AppId)? _firebase;

    public static void ConfigureFirebase(string? apiKey, string? projectId, string? appId) =>
        _firebase = string.IsNullOrWhiteSpace(apiKey) || string.IsNullOrWhiteSpace(projectId) ? null : (apiKey, projectId, appId ?? "");

    public static bool IsSupportedUrl(string? url, string? apiBaseUrl) =>
        url is not null && (url.StartsWith("yacine://", StringComparison.OrdinalIgnoreCase)
            || (!string.IsNullOrWhiteSpace(apiBaseUrl) && url.StartsWith(apiBaseUrl.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase)));

    public async Task<ResolvedStream?> ResolveAsync(string url, string? userAgent, CancellationToken ct, string? apiBaseUrl, string? secretKey,
        string? yacineUserAgent, Action<string>? status)
    {
        var id = Regex.Match(url, @"(\d+)/?$");
        if (!id.Success) return null;
        if (string.IsNullOrWhiteSpace(apiBaseUrl) && _firebase is { } fb)
        {
            status?.Invoke("جاري جلب إعدادات ياسين...");
            var config = await GetJsonAsync(http, $"https://firebaseremoteconfig.googleapis.com/v1/projects/{fb.ProjectId}/namespaces/firebase:fetch?key={fb.ApiKey}",
                userAgent, null, ct, JsonContent.Create(new { appId = fb.AppId, appInstanceId = Guid.NewGuid().ToString("N") }));
            apiBaseUrl = config?["entries"]?["api_url"]?.GetValue<string>();
        }
        if (string.IsNullOrWhiteSpace(apiBaseUrl)) return null;
        status?.Invoke("جاري جلب سيرفرات القناة...");
        var body = (await FetchAsync(http, $"{apiBaseUrl.TrimEnd('/')}/api/channel/{id.Groups[1].Value}", yacineUserAgent ?? userAgent, null, ct))?.Html.Trim();
        if (body is not null && !body.StartsWith('{') && !string.IsNullOrEmpty(secretKey))
            body = Decrypt(body, secretKey);
        var server = ParseJson(body)?["data"]?.AsArray().FirstOrDefault(s => !string.IsNullOrWhiteSpace(s?["url"]?.GetValue<string>()));
        if (server is null) return null;
        return new ResolvedStream(server["url"]!.GetValue<string>(), "hls",
            server["user_agent"]?.GetValue<string>() ?? yacineUserAgent ?? userAgent ?? DefaultUserAgent, server["referer"]?.GetValue<string>());
    }

    private static string? Decrypt(string base64, string key)
    {
        try
        {
            var bytes = Convert.FromBase64String(base64);
            var k = System.Text.Encoding.UTF8.GetBytes(key);
            return System.Text.Encoding.UTF8.GetString(bytes.Select((b, i) => (byte)(b ^ k[i % k.Length])).ToArray());
        }
        catch (FormatException) { return null; }
    }
}
