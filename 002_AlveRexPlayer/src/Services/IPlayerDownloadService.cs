using AlveRex.Shared.Dtos;

namespace AlveRex.Player.Services;

/// <summary>
/// Saves playable files to the device in the background, reporting progress per queue item.
/// </summary>
public interface IPlayerDownloadService
{
    /// <summary>Raised on a background thread; handlers marshal to the UI themselves.</summary>
    event EventHandler<DownloadProgressEventArgs>? ProgressChanged;

    /// <summary>True for http(s) files; live and segmented streams (HLS, DASH) cannot be saved.</summary>
    bool CanDownload(PlaySourceDto source);

    /// <summary>Queues the download and returns its queue item id at once.</summary>
    int StartDownload(string url, string title, PlaybackProfileDto? playback);

    /// <summary>False when no running download has that id.</summary>
    bool Cancel(int queueItemId);
}
