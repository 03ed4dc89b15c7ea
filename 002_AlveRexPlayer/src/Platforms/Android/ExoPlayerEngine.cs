using System.Text.Json;
using AlveRex.Shared.Dtos;
using AndroidX.Media3.Common;
using AndroidX.Media3.DataSource;
using AndroidX.Media3.ExoPlayer;
using AndroidX.Media3.ExoPlayer.Source;
using Context = Android.Content.Context;

namespace AlveRex.Player.Platforms.Android;

/// <summary>
/// Plays one source at a time on an ExoPlayer: the source's user agent, referer, origin and custom headers go with
/// every media request. State, errors and audio-only playback are reported through the events, on the thread the
/// engine was made on, so the view model can move to the next source when Error is raised.
/// </summary>
public sealed class ExoPlayerEngine : IDisposable, IPlayerListener
{
    private readonly IExoPlayer _player;

    public ExoPlayerEngine(Context context)
    {
        _player = new ExoPlayerBuilder(context).Build();
        _player.AddListener(this);
    }

    /// <summary>The player the video view renders.</summary>
    public IPlayer Player => _player;

    /// <summary>Raised with the error's code name and message when the current source cannot be played.</summary>
    public event Action<string>? Error;
    public event Action? Ready;
    public event Action? Ended;
    public event Action<bool>? BufferingChanged;
    public event Action<bool>? IsPlayingChanged;
    /// <summary>Raised when the loaded media has an audio track and no video track.</summary>
    public event Action? AudioOnlyDetected;
    /// <summary>Raised with the audio tracks (label, language) of the loaded media.</summary>
    public event Action<IReadOnlyList<(string? Label, string? Language)>>? AudioTracksChanged;

    public bool IsPlaying => _player.IsPlaying;
    public long PositionMs => _player.CurrentPosition;
    /// <summary>Length in milliseconds; C.TimeUnset while unknown (live streams).</summary>
    public long DurationMs => _player.Duration;
    public float Volume { get => _player.Volume; set => _player.Volume = value; }

    /// <summary>
    /// Replaces what is playing with the source. A live source starts at the live edge; otherwise playback starts
    /// at startMs. The stream type picks the format (hls, dash, mp4); any other type lets the player detect it.
    /// </summary>
    public void Play(PlaySourceDto source, int startMs, bool isLive, bool autoPlay)
    {
        var profile = source.Playback;
        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (!string.IsNullOrWhiteSpace(profile?.CustomHeadersJson))
        {
            try
            {
                foreach (var (name, value) in JsonSerializer.Deserialize<Dictionary<string, string>>(profile.CustomHeadersJson) ?? [])
                    headers[name] = value;
            }
            catch (JsonException) { }
        }
        if (!string.IsNullOrWhiteSpace(profile?.Referer)) headers["Referer"] = profile.Referer;
        if (!string.IsNullOrWhiteSpace(profile?.Origin)) headers["Origin"] = profile.Origin;

        var http = new DefaultHttpDataSource.Factory()
            .SetAllowCrossProtocolRedirects(true)
            .SetDefaultRequestProperties(headers);
        if (!string.IsNullOrWhiteSpace(profile?.UserAgent)) http.SetUserAgent(profile.UserAgent);

        var mimeType = source.StreamType?.ToLowerInvariant() switch
        {
            "hls" or "m3u8" => MimeTypes.ApplicationM3u8,
            "dash" or "mpd" => MimeTypes.ApplicationMpd,
            "mp4" => MimeTypes.VideoMp4,
            _ => null
        };
        // The source's subtitle file goes with the media item, shown unless the user turns it off.
        MediaItem.SubtitleConfiguration[] subtitles = string.IsNullOrWhiteSpace(source.SubtitleUrl) ? [] :
            [new MediaItem.SubtitleConfiguration.Builder(global::Android.Net.Uri.Parse(source.SubtitleUrl))
                .SetMimeType(MimeTypes.TextVtt).SetSelectionFlags(C.SelectionFlagDefault).Build()];
        var mediaSource = new DefaultMediaSourceFactory(http).CreateMediaSource(new MediaItem.Builder()
            .SetUri(source.StreamUrl).SetMimeType(mimeType).SetSubtitleConfigurations(subtitles).Build());

        _player.Stop();
        if (isLive) _player.SetMediaSource(mediaSource);
        else _player.SetMediaSource(mediaSource, Math.Max(0, startMs));
        _player.PlayWhenReady = autoPlay;
        _player.Prepare();
    }

    public void Resume() => _player.Play();
    public void Pause() => _player.Pause();
    public void Stop() => _player.Stop();
    public void SeekTo(long positionMs) => _player.SeekTo(positionMs);
    public void PreferAudioLanguage(string? language) =>
        _player.TrackSelectionParameters = _player.TrackSelectionParameters.BuildUpon().SetPreferredAudioLanguage(language).Build();

    public void Dispose()
    {
        _player.RemoveListener(this);
        _player.Release();
    }

    void IPlayerListener.OnPlaybackStateChanged(int playbackState)
    {
        BufferingChanged?.Invoke(playbackState == IPlayer.StateBuffering);
        if (playbackState == IPlayer.StateReady) Ready?.Invoke();
        else if (playbackState == IPlayer.StateEnded) Ended?.Invoke();
    }

    void IPlayerListener.OnIsPlayingChanged(bool isPlaying) => IsPlayingChanged?.Invoke(isPlaying);

    void IPlayerListener.OnPlayerError(PlaybackException error) => Error?.Invoke($"{error.ErrorCodeName}: {error.Message}");

    void IPlayerListener.OnTracksChanged(Tracks tracks)
    {
        if (tracks.ContainsType(C.TrackTypeAudio) && !tracks.ContainsType(C.TrackTypeVideo))
            AudioOnlyDetected?.Invoke();
        AudioTracksChanged?.Invoke([.. tracks.Groups.Where(g => g.Type == C.TrackTypeAudio)
            .SelectMany(g => Enumerable.Range(0, g.Length).Select(g.GetTrackFormat)).Select(f => (f.Label, f.Language))]);
    }
}
