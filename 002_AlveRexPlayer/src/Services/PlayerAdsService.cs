using System.Globalization;
using System.Net.Http.Json;
using AlveRex.Shared;
using AlveRex.Shared.Dtos;

namespace AlveRex.Player.Services;

/// <summary>
/// The player's active ads (GET api/ads/active?app=player): which pre-roll and banner units are
/// live. The fetched list is shared by every instance for the life of the process.
/// </summary>
public class PlayerAdsService(HttpClient http)
{
    private static ActiveAdsDto? _active;

    /// <summary>Null when the server could not be reached (nothing is shown then).</summary>
    public async Task<ActiveAdsDto?> GetActiveAdsAsync(CancellationToken ct = default)
    {
        if (_active != null) return _active;
        try
        {
            using var response = await http.GetAsync(ApiConstants.BaseUrl + "api/ads/active?app=player", ct);
            if (!response.IsSuccessStatusCode) return null;
            return _active = await response.Content.ReadFromJsonAsync<ActiveAdsDto>(ct);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
        {
            System.Diagnostics.Debug.WriteLine($"[Ads] {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Loads every active pre-roll unit ahead of time so one is ready when a token asks for it.
    /// Never throws: callers start it without awaiting.
    /// </summary>
    public async Task WarmUpPreRollAsync(IPlayerAdService adPlayer)
    {
        try
        {
            foreach (var unit in ActiveUnits(await GetActiveAdsAsync(), "preroll"))
                await adPlayer.PreloadAsync(unit.UnitCode);
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"[Ads] warm-up failed: {ex.Message}");
        }
    }

    /// <summary>Code of the first active banner unit, or null when no banner is configured.</summary>
    public async Task<string?> GetBannerUnitCodeAsync(CancellationToken ct = default) =>
        ActiveUnits(await GetActiveAdsAsync(ct), "banner").FirstOrDefault()?.UnitCode;

    /// <summary>
    /// Maps the server's PreRollAdUnitIdOrCode (a unit id, or a unit code) to the code of an active
    /// pre-roll unit; null when there is none.
    /// </summary>
    public async Task<string?> FindPreRollUnitCodeAsync(string? idOrCode, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(idOrCode)) return null;
        var units = ActiveUnits(await GetActiveAdsAsync(ct), "preroll").ToList();
        var byId = int.TryParse(idOrCode, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id)
            ? units.FirstOrDefault(u => u.Id == id) : null;
        return (byId ?? units.FirstOrDefault(u => u.UnitCode == idOrCode))?.UnitCode;
    }

    private static IEnumerable<AdUnitDto> ActiveUnits(ActiveAdsDto? ads, string placement) =>
        ads == null ? [] : ads.Units.Where(u => u.IsActive && !string.IsNullOrWhiteSpace(u.UnitCode)
            && string.Equals(u.Placement, placement, StringComparison.OrdinalIgnoreCase)
            && ads.Networks.Any(n => n.Id == u.NetworkId && n.IsActive));
}
