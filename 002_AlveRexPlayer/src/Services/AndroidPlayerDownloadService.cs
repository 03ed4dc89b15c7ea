/*
 * Starts each download as a background task keyed by an increasing queue id, each with its own
 * CancellationTokenSource. The task streams the response into a uniquely named file and reports
 * through ProgressChanged. A run ends with an event marked finished: on success it carries the
 * file path, and on failure it carries an error text after the partial file is deleted.
 * CanDownload filters out adaptive and live stream sources before any download starts.
 */
using System.Collections.Concurrent;
using AlveRex.Shared.Dtos;

namespace AlveRex.Player.Services;

/// <summary>
/// Downloads files into the app's "Downloads" folder with the source's playback headers, one task
/// per queue item, reporting progress about every percent (or every 512 KB when the size is unknown).
/// </summary>
public class AndroidPlayerDownloadService : IPlayerDownloadService
{
    /// <summary>
    /// The client has no timeout, so only the cancellation token stops a long transfer.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = Timeout.InfiniteTimeSpan };
    private readonly ConcurrentDictionary<int, CancellationTokenSource> _running = new();
    private int _nextId;

    public event EventHandler<DownloadProgressEventArgs>? ProgressChanged;

    public bool CanDownload(PlaySourceDto source)
    {
        // Only absolute http or https URLs qualify, and neither the declared type nor the path may
        // name an HLS, DASH, m3u or live stream. Both checks are case-insensitive.
        if (!Uri.TryCreate(source.StreamUrl, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
            return false;
        var type = source.StreamType.ToLowerInvariant();
        var path = uri.AbsolutePath.ToLowerInvariant();
        return type is not ("hls" or "m3u8" or "dash" or "mpd" or "live")
            && !path.EndsWith(".m3u8") && !path.EndsWith(".mpd") && !path.EndsWith(".m3u");
    }

    public int StartDownload(string url, string title, PlaybackProfileDto? playback)
    {
        // Ids start at 1 and stay unique across threads.
        var id = Interlocked.Increment(ref _nextId);
        var cts = new CancellationTokenSource();
        // The token source is registered before the task starts, so Cancel works for the returned
        // id immediately.
        _running[id] = cts;
        _ = Task.Run(() => RunAsync(id, url, title, playback, cts.Token));
        return id;
    }

    public bool Cancel(int queueItemId)
    {
        // Returns false for unknown ids and for downloads that have already ended, because finally
        // removes them.
        if (!_running.TryGetValue(queueItemId, out var cts)) return false;
        cts.Cancel();
        return true;
    }

    private async Task RunAsync(int id, string url, string title, PlaybackProfileDto? playback, CancellationToken ct)
    {
        string? path = null;
        long received = 0;
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (!string.IsNullOrWhiteSpace(playback?.UserAgent)) request.Headers.TryAddWithoutValidation("User-Agent", playback.UserAgent);
            if (!string.IsNullOrWhiteSpace(playback?.Referer)) request.Headers.TryAddWithoutValidation("Referer", playback.Referer);
            if (!string.IsNullOrWhiteSpace(playback?.Origin)) request.Headers.TryAddWithoutValidation("Origin", playback.Origin);
            // ResponseHeadersRead returns as soon as the headers arrive, so the body is streamed
            // to disk instead of being buffered in memory.
            using var response = await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
            response.EnsureSuccessStatusCode();
            var total = response.Content.Headers.ContentLength;
            path = TargetPath(title, url);
            await using (var input = await response.Content.ReadAsStreamAsync(ct))
            await using (var output = File.Create(path))
            {
                var buffer = new byte[81920];
                long lastReported = 0;
                // Reports roughly every 1%. A 50,000,000-byte file gives a step of 500,000, a
                // 50-byte file gives 1, and an unknown or zero length gives 524,288.
                var step = total is > 0 ? Math.Max(total.Value / 100, 1) : 512 * 1024;
                int read;
                while ((read = await input.ReadAsync(buffer, ct)) > 0)
                {
                    await output.WriteAsync(buffer.AsMemory(0, read), ct);
                    received += read;
                    // With an 81,920-byte buffer there is at most one report per read, so a small
                    // step reports on every read.
                    if (received - lastReported >= step)
                    {
                        lastReported = received;
                        ProgressChanged?.Invoke(this, new DownloadProgressEventArgs(id, url, received, total));
                    }
                }
            }
            // The final event carries the file path. When the size was unknown, the received count
            // is used as the total.
            ProgressChanged?.Invoke(this, new DownloadProgressEventArgs(id, url, received, total ?? received, true, path));
        }
        catch (Exception ex)
        {
            // A partial file is useless: remove it and report why the download ended.
            if (path != null && File.Exists(path)) File.Delete(path);
            // Only cancellation of this download's own token reads as "cancelled". Other
            // exceptions report their own message.
            var error = ex is OperationCanceledException && ct.IsCancellationRequested ? "cancelled" : ex.Message;
            ProgressChanged?.Invoke(this, new DownloadProgressEventArgs(id, url, received, null, true, null, error));
        }
        finally
        {
            // Removing the entry takes this id out of Cancel's reach before its source is
            // disposed.
            if (_running.TryRemove(id, out var cts)) cts.Dispose();
        }
    }

    private static string TargetPath(string title, string url)
    {
        // The folder is created when missing and left as is when it exists.
        var dir = Path.Combine(FileSystem.AppDataDirectory, "Downloads");
        Directory.CreateDirectory(dir);
        var invalid = Path.GetInvalidFileNameChars();
        // Characters that are invalid in file names become '_', so a title "A/B" becomes "A_B". A
        // title that trims to nothing becomes "video".
        var name = new string(title.Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim();
        if (name.Length == 0) name = "video";
        var ext = Path.GetExtension(new Uri(url).AbsolutePath);
        // The extension comes from the URL path. A missing one, or one longer than five characters
        // including the dot, falls back to .mp4, so /watch/123 gives .mp4.
        if (string.IsNullOrEmpty(ext) || ext.Length > 5) ext = ".mp4";
        var path = Path.Combine(dir, name + ext);
        // On a name clash, numbering starts at 2: "Final.mp4", then "Final (2).mp4", then "Final
        // (3).mp4".
        for (var i = 2; File.Exists(path); i++) path = Path.Combine(dir, $"{name} ({i}){ext}");
        return path;
    }
}
