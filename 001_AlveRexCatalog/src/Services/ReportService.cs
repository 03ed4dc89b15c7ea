namespace AlveRex.Catalog.Services;

/// <summary>Sends a "this channel doesn't work" report to the server.</summary>
public class ReportService
{
    private readonly HttpClient _http;

    public ReportService(HttpClient http) => _http = http;

    /// <summary>True when the server took the report; false when it refused or couldn't be reached.</summary>
    public async Task<bool> ReportChannelAsync(int channelId)
    {
        try
        {
            using var response = await _http.PostAsync(
                $"api/channels/{channelId}/report?deviceId={Uri.EscapeDataString(DeviceIdProvider.Current)}", null);
            return response.IsSuccessStatusCode;
        }
        catch (HttpRequestException) { return false; }
    }
}
