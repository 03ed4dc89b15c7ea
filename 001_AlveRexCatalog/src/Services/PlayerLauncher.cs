using System.Net.Http.Json;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Services;

/// <summary>
/// Opens the player app through its deep link. Catalog content goes by a play token that the
/// server issues (the player resolves it to the sources); a direct link goes as the URL itself:
/// alverexplayer://play?token=T&amp;title=..&amp;seekable=1|0&amp;start=S&amp;type=..&amp;id=..&amp;device=..
/// alverexplayer://play?url=U&amp;title=..&amp;ua=..&amp;referer=..&amp;origin=..[&amp;type=audio]
/// </summary>
public class PlayerLauncher
{
    private readonly HttpClient _http;

    public PlayerLauncher(HttpClient http) => _http = http;

    /// <summary>Plays catalog content from the position the resume lookup gives (0 when not seekable).</summary>
    public async Task LaunchAsync(string title, string contentType, int contentId, bool isSeekable, Task<int> resume)
    {
        try
        {
            // The token request and the resume lookup run at the same time.
            var tokenTask = RequestTokenAsync(contentType, contentId);
            int start;
            try { start = isSeekable ? await resume : 0; }
            catch (Exception) { start = 0; }
            var token = await tokenTask;

            await OpenAsync(("token", token.Token), ("title", title), ("seekable", isSeekable ? "1" : "0"),
                ("start", start.ToString()), ("type", contentType), ("id", contentId.ToString()),
                ("device", DeviceIdProvider.Current));
        }
        catch (HttpRequestException)
        {
            await AlertAsync("تعذّر تشغيل المحتوى دلوقتي، جرّب تاني بعد شوية");
        }
    }

    public Task LaunchAsync(string title, string contentType, int contentId, bool isSeekable, int fromSeconds) =>
        LaunchAsync(title, contentType, contentId, isSeekable, Task.FromResult(fromSeconds));

    public Task LaunchDirectUrlAsync(string title, string url) =>
        OpenAsync(("url", url), ("title", title));

    /// <summary>A match server or other direct source with its request headers; type "audio" opens the radio page.</summary>
    public Task LaunchMatchSourceAsync(string title, string url, string? userAgent, string? referer, string? origin, string? type) =>
        OpenAsync(("url", url), ("title", title), ("ua", userAgent), ("referer", referer), ("origin", origin), ("type", type));

    private async Task<PlayTokenResponseDto> RequestTokenAsync(string contentType, int contentId)
    {
        using var response = await _http.PostAsJsonAsync("api/play/token",
            new { contentType, contentId, deviceId = DeviceIdProvider.Current });
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<PlayTokenResponseDto>())!;
    }

    private static async Task OpenAsync(params (string Key, string? Value)[] query)
    {
        var uri = "alverexplayer://play?" + string.Join("&", query
            .Where(q => !string.IsNullOrEmpty(q.Value))
            .Select(q => $"{q.Key}={Uri.EscapeDataString(q.Value!)}"));
        if (!await Launcher.Default.OpenAsync(new Uri(uri)))
            await AlertAsync("تطبيق المشغّل مش متثبّت على الجهاز");
    }

    private static async Task AlertAsync(string message)
    {
        var page = Application.Current?.Windows.FirstOrDefault()?.Page;
        if (page != null)
            await page.DisplayAlertAsync(null, message, "تمام");
    }
}
