// Stands in for ExoPlayer's player and renderers (what ExoPlayerBuilder.Build returns). It records the media item (with
// its subtitle files), request headers, start position and track selection parameters it was given, fetches the media
// URL over HTTP with those headers and reports through its listeners, on the thread it was built on: ready (audio-only
// when the content type is audio/*; the audio renditions an HLS master playlist declares, else one audio track) when
// the server serves media, or a PlaybackException when the request fails, answers an error status or serves a web
// page. Position advances with the wall clock while playing. Stand-in readouts for the host: LastCreated,
// CurrentMediaItem, RequestHeaders, RequestedStartPositionMs, ContentType.
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Android.OS;
using AndroidX.Media3.Common;
using AndroidX.Media3.DataSource;
using AndroidX.Media3.ExoPlayer.Source;
using Microsoft.Maui.Dispatching;

namespace AndroidX.Media3.ExoPlayer;

/// <summary>The renderer stand-in.</summary>
public sealed class StandInExoPlayer : IExoPlayer
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(8) };
    private readonly IDispatcher? _looper = Dispatcher.GetForCurrentThread();
    private readonly List<IPlayerListener> _listeners = [];
    private readonly Stopwatch _clock = new();
    private IMediaSource? _source;
    private long _basePositionMs;
    private bool _playWhenReady;
    private int _generation;
    private float _volume = 1f;

    internal StandInExoPlayer()
    {
        LastCreated = this;
        Created?.Invoke(this);
    }

    /// <summary>Stand-in hook: the player built last.</summary>
    public static StandInExoPlayer? LastCreated { get; private set; }
    /// <summary>Stand-in hook: raised for every player built.</summary>
    public static event Action<StandInExoPlayer>? Created;

    public MediaItem? CurrentMediaItem => _source?.MediaItem;
    public IReadOnlyDictionary<string, string> RequestHeaders { get; private set; } = new Dictionary<string, string>();
    public long RequestedStartPositionMs { get; private set; } = C.TimeUnset;
    public string? ContentType { get; private set; }
    public bool IsReleased { get; private set; }

    public int PlaybackState { get; private set; } = IPlayer.StateIdle;
    public bool IsPlaying { get; private set; }
    public long Duration { get; private set; } = C.TimeUnset;
    public PlaybackException? PlayerError { get; private set; }
    public Tracks CurrentTracks { get; private set; } = Tracks.Empty;
    public TrackSelectionParameters TrackSelectionParameters { get; set; } = TrackSelectionParameters.Default;
    public float Volume { get => _volume; set => _volume = Math.Clamp(value, 0f, 1f); }

    public bool PlayWhenReady
    {
        get => _playWhenReady;
        set { _playWhenReady = value; UpdateIsPlaying(); }
    }

    public long CurrentPosition
    {
        get
        {
            var position = _basePositionMs + _clock.ElapsedMilliseconds;
            // In this stub the position only stops at Duration, while the state stays ready and
            // IsPlaying stays true; ExoPlayer moves to the ended state at the end of finite media.
            return Duration == C.TimeUnset ? position : Math.Min(position, Duration);
        }
    }

    public void AddListener(IPlayerListener listener) => _listeners.Add(listener);
    public void RemoveListener(IPlayerListener listener) => _listeners.Remove(listener);
    public void SetMediaSource(IMediaSource mediaSource) => SetMediaSource(mediaSource, C.TimeUnset);

    public void SetMediaSource(IMediaSource mediaSource, long startPositionMs)
    {
        // In this stub a new source always stops the player, so it falls back to idle and waits
        // for Prepare again; ExoPlayer, once prepared, starts loading a newly set source by
        // itself.
        Stop();
        _source = mediaSource;
        RequestedStartPositionMs = startPositionMs;
        _basePositionMs = startPositionMs == C.TimeUnset ? 0 : startPositionMs;
        var http = (mediaSource as DefaultMediaSourceFactory.MediaSource)?.DataSource as DefaultHttpDataSource.Factory;
        var headers = new Dictionary<string, string>(http?.DefaultRequestProperties ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
        if (!string.IsNullOrEmpty(http?.UserAgent)) headers["User-Agent"] = http.UserAgent;
        RequestHeaders = headers;
        ContentType = null;
        Duration = C.TimeUnset;
        CurrentTracks = Tracks.Empty;
    }

    /// <summary>Starts loading: buffering now, ready or error once the server has answered.</summary>
    public void Prepare()
    {
        if (_source is null || PlaybackState != IPlayer.StateIdle || IsReleased) return;
        PlayerError = null;
        SetState(IPlayer.StateBuffering);
        _ = LoadAsync(_source, RequestHeaders, ++_generation);
    }

    public void Play() => PlayWhenReady = true;
    public void Pause() => PlayWhenReady = false;

    public void SeekTo(long positionMs)
    {
        // A seek in this stub changes only the position and notifies no listener, unlike
        // ExoPlayer, which reports a position discontinuity.
        _basePositionMs = Math.Max(0, positionMs);
        if (_clock.IsRunning) _clock.Restart();
    }

    public void Stop()
    {
        _generation++;
        if (PlaybackState != IPlayer.StateIdle) SetState(IPlayer.StateIdle);
        UpdateIsPlaying();
    }

    public void Release()
    {
        Stop();
        _listeners.Clear();
        IsReleased = true;
    }

    private async Task LoadAsync(IMediaSource source, IReadOnlyDictionary<string, string> headers, int generation)
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, source.MediaItem.Uri);
            foreach (var (name, value) in headers) request.Headers.TryAddWithoutValidation(name, value);
            using var response = await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            if (!response.IsSuccessStatusCode)
                throw new PlaybackException($"Response code: {(int)response.StatusCode}", null, PlaybackException.ErrorCodeIoBadHttpStatus);
            var type = response.Content.Headers.ContentType?.MediaType ?? "";
            var head = await ReadHeadAsync(await response.Content.ReadAsStreamAsync());
            if (type.Contains("html", StringComparison.OrdinalIgnoreCase) || head.TrimStart().StartsWith('<'))
                throw new PlaybackException("None of the available extractors could read the stream.", null, PlaybackException.ErrorCodeParsingContainerUnsupported);
            Format[] audio = [.. Regex.Matches(head, "#EXT-X-MEDIA:TYPE=AUDIO.*").Select(m => new Format(Attribute(m.Value, "NAME"), Attribute(m.Value, "LANGUAGE")))];
            var audioGroup = new Tracks.Group(C.TrackTypeAudio, audio.Length > 0 ? audio : [new Format(null, null)]);
            var tracks = type.StartsWith("audio/", StringComparison.OrdinalIgnoreCase)
                ? new Tracks(audioGroup) : new Tracks(audioGroup, new Tracks.Group(C.TrackTypeVideo, new Format(null, null)));
            UiThread.Post(_looper, () => OnLoaded(generation, type, tracks, PlaylistDurationMs(head)));
        }
        catch (Exception e)
        {
            var error = e as PlaybackException ?? (e is TaskCanceledException
                ? new PlaybackException("Connection timed out", e, PlaybackException.ErrorCodeIoNetworkConnectionTimeout)
                : new PlaybackException($"Unable to connect to {source.MediaItem.Uri}", e, PlaybackException.ErrorCodeIoNetworkConnectionFailed));
            UiThread.Post(_looper, () => OnFailed(generation, error));
        }
    }

    private static async Task<string> ReadHeadAsync(Stream stream)
    {
        var buffer = new byte[256 * 1024];
        int total = 0, read;
        while (total < buffer.Length && (read = await stream.ReadAsync(buffer.AsMemory(total))) > 0) total += read;
        return Encoding.UTF8.GetString(buffer, 0, total);
    }

    private static string? Attribute(string tag, string name) =>
        Regex.Match(tag, $"[:,]{name}=\"([^\"]*)\"") is { Success: true } m ? m.Groups[1].Value : null;

    /// <summary>Length of an HLS media playlist that has an end (sum of its #EXTINF durations); unset otherwise.</summary>
    private static long PlaylistDurationMs(string text)
    {
        // Only an ended HLS playlist gets a Duration in this stub; any other media, such as an MP4
        // file, leaves it unset, while ExoPlayer reads the duration from the media.
        if (!text.StartsWith("#EXTM3U") || !text.Contains("#EXT-X-ENDLIST")) return C.TimeUnset;
        double seconds = 0;
        foreach (var line in text.Split('\n'))
            if (line.StartsWith("#EXTINF:") && double.TryParse(line[8..].Split(',')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var s))
                seconds += s;
        return (long)(seconds * 1000);
    }

    private void OnLoaded(int generation, string contentType, Tracks tracks, long durationMs)
    {
        if (generation != _generation) return;
        ContentType = contentType;
        CurrentTracks = tracks;
        Duration = durationMs;
        Notify(l => l.OnTracksChanged(tracks));
        SetState(IPlayer.StateReady);
        UpdateIsPlaying();
    }

    private void OnFailed(int generation, PlaybackException error)
    {
        if (generation != _generation) return;
        PlayerError = error;
        Notify(l => l.OnPlayerError(error));
        SetState(IPlayer.StateIdle);
        UpdateIsPlaying();
    }

    private void SetState(int state)
    {
        PlaybackState = state;
        Notify(l => l.OnPlaybackStateChanged(state));
    }

    private void UpdateIsPlaying()
    {
        var playing = _playWhenReady && PlaybackState == IPlayer.StateReady;
        if (playing == IsPlaying) return;
        IsPlaying = playing;
        if (playing) _clock.Restart();
        else { _basePositionMs += _clock.ElapsedMilliseconds; _clock.Reset(); }
        Notify(l => l.OnIsPlayingChanged(playing));
    }

    private void Notify(Action<IPlayerListener> callback)
    {
        foreach (var listener in _listeners.ToArray()) callback(listener);
    }
}
