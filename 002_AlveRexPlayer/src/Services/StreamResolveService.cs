using System.Net;
using System.Net.Http.Json;
using AlveRex.Shared;
using AlveRex.Shared.Dtos;

namespace AlveRex.Player.Services;

/// <summary>
/// Turns a catalog play token into the content's sources (and whether a pre-roll is due) through
/// POST api/play/resolve.
/// </summary>
public class StreamResolveService(HttpClient http)
{
    /// <summary>
    /// Null when the token is unknown or expired (404), the request is blocked, or the server
    /// cannot be reached. Cancellation is passed on to the caller.
    /// </summary>
    public async Task<StreamResolveResultDto?> ResolveAsync(TokenPlayRequestDto request, CancellationToken ct)
    {
        try
        {
            using var response = await http.PostAsJsonAsync(ApiConstants.BaseUrl + "api/play/resolve",
                new { token = request.Token, deviceId = request.DeviceId }, ct);
            if (response.StatusCode == HttpStatusCode.NotFound || !response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadFromJsonAsync<StreamResolveResultDto>(ct);
        }
        catch (HttpRequestException ex)
        {
            System.Diagnostics.Debug.WriteLine($"[Resolve] {ex.Message}");
            return null;
        }
        catch (TaskCanceledException) when (!ct.IsCancellationRequested)
        {
            // Client timeout rather than the caller's cancellation.
            return null;
        }
    }
}
