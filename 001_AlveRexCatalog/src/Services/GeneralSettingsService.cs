using System.Net.Http.Json;
using System.Text.Json;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Services;

/// <summary>
/// The control panel's general settings (maintenance wall, update fields...). Each fetch is kept in
/// Preferences, so when the server can't be reached the last known settings answer instead.
/// </summary>
public class GeneralSettingsService
{
    private const string CacheKey = "general_settings_json";
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private readonly HttpClient _http;

    public GeneralSettingsService(HttpClient http) => _http = http;

    /// <summary>Fresh settings, else the cached ones, else null (never seen any).</summary>
    public async Task<GeneralSettingsDto?> FetchAndCacheAsync()
    {
        try
        {
            var settings = await _http.GetFromJsonAsync<GeneralSettingsDto>("api/settings/general", Json);
            if (settings is not null)
                Preferences.Default.Set(CacheKey, JsonSerializer.Serialize(settings, Json));
            return settings;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            var cached = Preferences.Default.Get(CacheKey, "");
            return string.IsNullOrEmpty(cached) ? null : JsonSerializer.Deserialize<GeneralSettingsDto>(cached, Json);
        }
    }
}
