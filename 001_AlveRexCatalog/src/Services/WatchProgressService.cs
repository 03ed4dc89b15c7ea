using System.Net;
using System.Net.Http.Json;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Services;

/// <summary>
/// Reads this device's watch progress from the server (the player reports it there).
/// </summary>
public class WatchProgressService
{
    private readonly HttpClient _http;

    public WatchProgressService(HttpClient http) => _http = http;

    /// <summary>
    /// Progress of many items in one call, by content id. Progress only decorates a list, so a
    /// failed call gives an empty map rather than hiding the list.
    /// </summary>
    public async Task<Dictionary<int, WatchProgressDto>> GetBulkProgressAsync(string contentType, IEnumerable<int> ids)
    {
        var idList = string.Join(",", ids);
        if (idList.Length == 0) return [];
        try
        {
            var list = await _http.GetFromJsonAsync<List<WatchProgressDto>>(
                $"api/progress/{contentType}?ids={idList}&deviceId={Uri.EscapeDataString(DeviceIdProvider.Current)}");
            return (list ?? []).GroupBy(p => p.ContentId).ToDictionary(g => g.Key, g => g.First());
        }
        catch (HttpRequestException) { return []; }
    }

    /// <summary>Seconds to resume from; 0 when nothing was watched yet or the server can't be reached.</summary>
    public async Task<int> GetResumePositionAsync(string contentType, int contentId)
    {
        try
        {
            using var response = await _http.GetAsync(
                $"api/progress/{contentType}/{contentId}?deviceId={Uri.EscapeDataString(DeviceIdProvider.Current)}");
            if (response.StatusCode == HttpStatusCode.NotFound) return 0;
            response.EnsureSuccessStatusCode();
            var progress = await response.Content.ReadFromJsonAsync<WatchProgressDto>();
            return progress?.PositionSeconds ?? 0;
        }
        catch (HttpRequestException) { return 0; }
    }
}
