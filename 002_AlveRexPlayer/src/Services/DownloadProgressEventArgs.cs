namespace AlveRex.Player.Services;

/// <summary>
/// Progress of one queued download. TotalBytes and Fraction are null while the server has not
/// said how large the file is; the last event has IsCompleted set, with FilePath on success or
/// Error on failure or cancellation.
/// </summary>
public class DownloadProgressEventArgs(int queueItemId, string url, long bytesReceived, long? totalBytes, bool isCompleted = false, string? filePath = null, string? error = null) : EventArgs
{
    public int QueueItemId { get; } = queueItemId;
    public string Url { get; } = url;
    public long BytesReceived { get; } = bytesReceived;
    public long? TotalBytes { get; } = totalBytes;
    public double? Fraction => TotalBytes is > 0 ? (double)BytesReceived / TotalBytes.Value : null;
    public bool IsCompleted { get; } = isCompleted;
    public string? FilePath { get; } = filePath;
    public string? Error { get; } = error;
}
