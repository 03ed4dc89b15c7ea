using System.Net.Http.Json;
using AlveRex.Shared;

namespace AlveRex.Player.Services;

/// <summary>
/// Keeps the server's live viewer count for a channel: POST api/live/heartbeat at once and then
/// every 30 seconds until Stop (or Dispose).
/// </summary>
public class LiveViewerReporter(HttpClient http) : IDisposable
{
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(30);
    private CancellationTokenSource? _cts;

    public bool IsRunning => _cts != null;

    /// <summary>Starts the heartbeat for one live item, replacing any running one.</summary>
    public void Start(string contentType, int contentId, string deviceId)
    {
        Stop();
        var cts = _cts = new CancellationTokenSource();
        _ = RunAsync(new { contentType, contentId, deviceId }, cts.Token);
    }

    public void Stop()
    {
        // Cancelled, not disposed: the running loop may still be reading the token.
        _cts?.Cancel();
        _cts = null;
    }

    private async Task RunAsync(object body, CancellationToken ct)
    {
        using var timer = new PeriodicTimer(Interval);
        try
        {
            do
            {
                try
                {
                    using var response = await http.PostAsJsonAsync(ApiConstants.BaseUrl + "api/live/heartbeat", body, ct);
                }
                catch (HttpRequestException ex)
                {
                    System.Diagnostics.Debug.WriteLine($"[LiveViewers] {ex.Message}");
                }
                catch (TaskCanceledException) when (!ct.IsCancellationRequested) { }
            }
            while (await timer.WaitForNextTickAsync(ct));
        }
        catch (OperationCanceledException) { }
    }

    public void Dispose() => Stop();
}
