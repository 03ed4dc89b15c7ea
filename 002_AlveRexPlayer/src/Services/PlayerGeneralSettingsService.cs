using System.Net.Http.Json;
using AlveRex.Shared;
using AlveRex.Shared.Dtos;

namespace AlveRex.Player.Services;

/// <summary>
/// Reads the general settings (update fields, resolver host lists) from the API. The last fetched
/// copy is shared by every instance, since typed clients are created per use; until the first
/// fetch succeeds the defaults of GeneralSettingsDto apply.
/// </summary>
public class PlayerGeneralSettingsService(HttpClient http)
{
    private static GeneralSettingsDto _current = new();

    /// <summary>
    /// Fetches the settings and caches them; on any failure the cached (or default) copy is returned.
    /// </summary>
    public async Task<GeneralSettingsDto> FetchLatestSettingsAsync(CancellationToken ct = default)
    {
        try
        {
            var fetched = await http.GetFromJsonAsync<GeneralSettingsDto>(ApiConstants.BaseUrl + "api/settings/general", ct);
            if (fetched != null) _current = fetched;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
        {
            System.Diagnostics.Debug.WriteLine($"[Settings] fetch failed: {ex.Message}");
        }
        return _current;
    }

    /// <summary>The last fetched settings, or the defaults before the first successful fetch.</summary>
    public GeneralSettingsDto GetCurrentSettings() => _current;
}
