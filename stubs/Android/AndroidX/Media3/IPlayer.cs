// Stands in for AndroidX.Media3.Common.IPlayer (Player) and IPlayerListener (Player.Listener).
namespace AndroidX.Media3.Common;

/// <summary>A media player's controls and state.</summary>
public interface IPlayer
{
    const int StateIdle = 1;
    const int StateBuffering = 2;
    const int StateReady = 3;
    const int StateEnded = 4;

    int PlaybackState { get; }
    bool PlayWhenReady { get; set; }
    bool IsPlaying { get; }
    long CurrentPosition { get; }
    long Duration { get; }
    float Volume { get; set; }
    PlaybackException? PlayerError { get; }
    Tracks CurrentTracks { get; }
    TrackSelectionParameters TrackSelectionParameters { get; set; }

    void AddListener(IPlayerListener listener);
    void RemoveListener(IPlayerListener listener);
    void Prepare();
    void Play();
    void Pause();
    void Stop();
    void SeekTo(long positionMs);
    void Release();
}

/// <summary>Player events; every method has an empty default.</summary>
public interface IPlayerListener
{
    void OnPlaybackStateChanged(int playbackState) { }
    void OnIsPlayingChanged(bool isPlaying) { }
    void OnPlayerError(PlaybackException error) { }
    void OnTracksChanged(Tracks tracks) { }
}
