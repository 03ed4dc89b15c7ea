namespace AlveRex.Player.Services;

/// <summary>
/// Finds the media URL that a web page would play, without showing the page.
/// </summary>
public interface IHeadlessStreamCapturer
{
    /// <summary>The first m3u8/mp4 URL of the page or of its frames, or null.</summary>
    Task<string?> CaptureAsync(string pageUrl, string? userAgent, string? referer, CancellationToken ct = default);
}
