using System.Net.Http.Json;
using AlveRex.Shared;
using AlveRex.Shared.Dtos;

namespace AlveRex.Player.Services;

/// <summary>
/// Sends the playback position of catalog content to PUT api/progress/{type}/{id}, so the catalog
/// can offer to resume it.
/// </summary>
public class WatchProgressReporter(HttpClient http)
{
    /// <summary>False when the server did not accept the report; a failed report is not retried.</summary>
    public async Task<bool> ReportAsync(string contentType, int contentId, string deviceId, int positionSeconds, int durationSeconds, CancellationToken ct = default)
    {
        try
        {
            var url = $"{ApiConstants.BaseUrl}api/progress/{Uri.EscapeDataString(contentType)}/{contentId}?deviceId={Uri.EscapeDataString(deviceId)}";
            using var response = await http.PutAsJsonAsync(url, new WatchProgressUpsertDto(positionSeconds, durationSeconds), ct);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            System.Diagnostics.Debug.WriteLine($"[Progress] {ex.Message}");
            return false;
        }
    }
}
