using System.Net.Http.Json;

namespace AlveRex.Catalog.Services;

/// <summary>Social platform streams from the server, of one platform or (null) of all.</summary>
public class SocialStreamsService
{
    private readonly HttpClient _http;

    public SocialStreamsService(HttpClient http) => _http = http;

    public async Task<List<SocialStreamDto>> GetStreamsAsync(string? platform) =>
        await _http.GetFromJsonAsync<List<SocialStreamDto>>(
            platform is null ? "api/social-streams" : $"api/social-streams?platform={Uri.EscapeDataString(platform)}")
        ?? [];
}
