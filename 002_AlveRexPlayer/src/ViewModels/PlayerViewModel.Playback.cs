using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Text.Json;
using AlveRex.Player.Platforms.Android;
using AlveRex.Player.Services;
using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;

namespace AlveRex.Player.ViewModels;

/// <summary>
/// Request start, engine events, reporting, the bound state of the controls overlay and its
/// commands.
/// </summary>
public partial class PlayerViewModel
{
    private readonly HttpClient _http;
    // Cancelled when a new request starts or playback stops; ends every pending step of the request.
    private CancellationTokenSource _sessionCts = new();
    private IReadOnlyList<ForaFileQualityVariant> _currentVariants = [];
    private readonly ConcurrentDictionary<string, string> _resolvedVariantUrlCache = new();
    private readonly HashSet<int> _autoUpgradeFailedHeights = [];
    private bool _autoQualityMode = true;
    private DateTime _lastAutoQualitySwitchAt;
    private PlaySourceDto? _downloadSource;
    private int? _downloadId;
    // Local history key ("{ContentType}:{ContentId}" for catalog content, else the URL) and URL.
    private string? _historyKey;
    private string _historyUrl = string.Empty;
    private int _progressTicks;
    private bool _audioOnlyRequested;

    /// <summary>
    /// Sources of the current request in the order they are tried; resolvers rewrite entries in place.
    /// </summary>
    public List<PlaySourceDto> Sources { get; } = [];
    public ObservableCollection<PlayerSourceItem> SourceItems { get; } = [];
    public ObservableCollection<SleepTimerOption> SleepTimerOptions { get; } =
        [new("إيقاف المؤقت", 0), new("15 دقيقة", 15), new("30 دقيقة", 30), new("60 دقيقة", 60), new("90 دقيقة", 90)];
    public ObservableCollection<string> DownloadQualityOptions { get; } = [];
    public ObservableCollection<TrackOption> AudioOptions { get; } = [];
    public ObservableCollection<TrackOption> TextOptions { get; } = [];

    [ObservableProperty]
    private string title = string.Empty;
    [ObservableProperty]
    private bool isBuffering;
    [ObservableProperty]
    private bool currentSourceHealthy = true;
    [ObservableProperty]
    private IReadOnlyList<string> qualityOptions = [];
    [ObservableProperty]
    private string currentQualityLabel = string.Empty;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(VolumeIconSource))]
    private double volume = 1.0;

    public bool IsAnyPopupOpen => IsSourceMenuVisible || IsQualityMenuVisible || IsTracksMenuVisible
        || IsVolumePanelVisible || IsSleepTimerMenuVisible || IsDownloadMenuVisible;
    public bool ShowSeekOverlay => IsSeekable && !IsLocked && !IsMultiViewActive;
    public bool HasStatusMessage => !string.IsNullOrWhiteSpace(StatusMessage);
    public bool HasBanner => !string.IsNullOrWhiteSpace(BannerAdUnitId);
    public string PlayPauseIconSource => IsPlaying ? "icon_pause.svg" : "icon_play.svg";
    public string VolumeIconSource => IsMuted || Volume <= 0 ? "icon_mute.svg" : "icon_volume.svg";
    public string FullscreenGlyph => IsFullscreen ? "\ue5d1" : "\ue5d0";
    public string FullscreenIconSource => IsFullscreen ? "icon_fullscreen_exit.svg" : "icon_fullscreen.svg";
    public bool HasAudioOptions => AudioOptions.Count > 1;
    public bool HasTextOptions => TextOptions.Count > 0;
    public bool HasTrackChoices => HasAudioOptions || HasTextOptions;
    private bool IsLive => _tokenRequest?.ContentType == "Channel";

    public PlayerViewModel(IServiceProvider services)
    {
        T Get<T>() where T : notnull => services.GetRequiredService<T>();
        _adsService = Get<PlayerAdsService>(); _adPlayer = Get<IPlayerAdService>(); _resolver = Get<StreamResolveService>();
        _progressReporter = Get<WatchProgressReporter>(); _liveViewerReporter = Get<LiveViewerReporter>();
        _localWatchHistory = Get<LocalWatchHistoryService>(); _integrityService = Get<IDeviceIntegrityService>();
        _downloadService = Get<IPlayerDownloadService>(); _settingsService = Get<PlayerGeneralSettingsService>();
        _alkassService = Get<AlkassService>();
        _ostoraResolver = Get<OstoraStreamResolver>(); _yasirTvResolver = Get<YasirTvStreamResolver>();
        _genericM3u8Resolver = Get<GenericM3u8PageResolver>(); _man1tedResolver = Get<Man1tedStreamResolver>();
        _wideIptvResolver = Get<WideIptvStreamResolver>(); _cdnLiveTvResolver = Get<CdnLiveTvStreamResolver>();
        _myElitepResolver = Get<MyElitepStreamResolver>(); _foraFileResolver = Get<ForaFileStreamResolver>();
        _youTubeLiveResolver = Get<YouTubeLiveStreamResolver>(); _btolatResolver = Get<BtolatStreamResolver>();
        _dailymotionResolver = Get<DailymotionStreamResolver>(); _footArchivesResolver = Get<FootArchivesStreamResolver>();
        _yacineResolver = Get<YacineStreamResolver>(); _ruyasResolver = Get<RuyasStreamResolver>();
        _generalTvResolver = Get<GeneralTvStreamResolver>(); _aflaamResolver = Get<AflaamStreamResolver>();
        _aflam4YouResolver = Get<Aflam4YouStreamResolver>(); _alooyTvResolver = Get<AlooyTvStreamResolver>();
        _cimaLightResolver = Get<CimaLightStreamResolver>(); _daddyLiveResolver = Get<DaddyLiveStreamResolver>();
        _epiEmbedsResolver = Get<EpiEmbedsStreamResolver>(); _videoCdnResolver = Get<VideoCdnStreamResolver>();
        _gomStreamResolver = Get<GomStreamStreamResolver>(); _drama4AllResolver = Get<Drama4AllStreamResolver>();
        _econfigResolver = Get<EconfigStreamResolver>(); _egyDeadResolver = Get<EgyDeadStreamResolver>();
        _elahmadResolver = Get<ElahmadStreamResolver>(); _embedSeekResolver = Get<EmbedSeekStreamResolver>();
        _filemoonResolver = Get<FilemoonStreamResolver>(); _goSportResolver = Get<GoSportStreamResolver>();
        _govidLiveResolver = Get<GovidLiveStreamResolver>(); _akwamResolver = Get<AkwamStreamResolver>();
        _hyperWatchingResolver = Get<HyperWatchingStreamResolver>(); _kickResolver = Get<KickStreamResolver>();
        _knownEmbedResolver = Get<KnownEmbedStreamResolver>(); _koraPlusResolver = Get<KoraPlusStreamResolver>();
        _lockpopResolver = Get<LockpopStreamResolver>(); _mp4UploadResolver = Get<Mp4UploadStreamResolver>();
        _gozoWatchResolver = Get<GozoWatchStreamResolver>(); _okRuResolver = Get<OkRuStreamResolver>();
        _packedHlsResolver = Get<PackedHlsStreamResolver>(); _parsaTvResolver = Get<ParsaTvStreamResolver>();
        _playmateResolver = Get<PlaymateStreamResolver>(); _qanwatLiveResolver = Get<QanwatLiveStreamResolver>();
        _qfilmResolver = Get<QfilmStreamResolver>(); _quotarevivalResolver = Get<QuotarevivalStreamResolver>();
        _saveFilesResolver = Get<SaveFilesStreamResolver>(); _tikTokResolver = Get<TikTokStreamResolver>();
        _twitchResolver = Get<TwitchStreamResolver>(); _vidaraaResolver = Get<VidaraaStreamResolver>();
        _vidmolyResolver = Get<VidmolyStreamResolver>(); _vkResolver = Get<VkStreamResolver>();
        _wecimaResolver = Get<WecimaStreamResolver>(); _worldsTvMobileResolver = Get<WorldsTvMobileStreamResolver>();
        _wristprayResolver = Get<WristprayStreamResolver>(); _xstreamEmbedResolver = Get<XstreamEmbedStreamResolver>();
        _universalIframeResolver = Get<UniversalIframeStreamResolver>(); _aloulaResolver = Get<AloulaStreamResolver>();
        _voeResolver = Get<VoeStreamResolver>(); _snrtLiveResolver = Get<SnrtLiveStreamResolver>();
        _directVideoPageResolver = Get<DirectVideoPageResolver>(); _facebookVideoResolver = Get<FacebookVideoStreamResolver>();
        // Gateway and variant lookups call third-party hosts, so they get a resolver client (timeout only).
        _http = Get<IHttpClientFactory>().CreateClient();
        MauiProgram.ConfigureResolverHttpClient(_http);
        _downloadService.ProgressChanged += OnDownloadProgress;
    }

    /// <summary>
    /// Connects the view's renderer; playback only starts once an engine is attached.
    /// </summary>
    public void AttachEngine(ExoPlayerEngine engine)
    {
        if (ReferenceEquals(_engine, engine)) return;
        DetachEngine();
        _engine = engine;
        engine.Error += OnEngineError;
        engine.Ready += OnEngineReady;
        engine.BufferingChanged += OnEngineBufferingChanged;
        engine.IsPlayingChanged += OnEngineIsPlayingChanged;
        engine.AudioOnlyDetected += OnEngineAudioOnlyDetected;
        engine.AudioTracksChanged += OnEngineAudioTracksChanged;
        engine.Ended += OnEngineEnded;
        ApplyVolume();
    }

    private void DetachEngine()
    {
        if (_engine is not { } engine) return;
        engine.Error -= OnEngineError;
        engine.Ready -= OnEngineReady;
        engine.BufferingChanged -= OnEngineBufferingChanged;
        engine.IsPlayingChanged -= OnEngineIsPlayingChanged;
        engine.AudioOnlyDetected -= OnEngineAudioOnlyDetected;
        engine.AudioTracksChanged -= OnEngineAudioTracksChanged;
        engine.Ended -= OnEngineEnded;
        _engine = null;
    }

    /// <summary>
    /// Catalog request (deep link token): resolved by the server, pre-roll when it asks, then the
    /// sources in order from the selected one.
    /// </summary>
    public async Task StartAsync(TokenPlayRequestDto request)
    {
        if (!BeginRequest(request.Title)) return;
        var ct = _sessionCts.Token;
        _tokenRequest = request;
        _isCatalogSource = true;
        StatusMessage = "جاري تجهيز البث...";
        IsBuffering = true;
        try
        {
            await _settingsService.FetchLatestSettingsAsync(ct);
            var result = await _resolver.ResolveAsync(request, ct);
            if (result is null)
            {
                IsBuffering = false;
                StatusMessage = "تعذّر تجهيز البث، حاول مرة أخرى";
                return;
            }
            if (result.AdRequired && await _adsService.FindPreRollUnitCodeAsync(result.PreRollAdUnitIdOrCode, ct) is { } code)
            {
                IsShowingPreRoll = true;
                try { await _adPlayer.ShowPreRollAsync(code, ct); }
                finally { IsShowingPreRoll = false; }
            }
            ct.ThrowIfCancellationRequested();
            var start = request.StartPositionSeconds > 0 ? request.StartPositionSeconds : result.Play.StartPositionSeconds;
            _historyKey = $"{request.ContentType}:{request.ContentId}";
            await BeginPlaybackAsync(result.Play with { IsSeekable = request.IsSeekable && result.Play.IsSeekable },
                start, request.IsAudioOnly, request.ShowCatalogBranding, request.SelectedSourceId);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { }
    }

    /// <summary>
    /// Direct link (saved link or deep link URL): one source with the given headers.
    /// </summary>
    public async Task StartAsync(string title, string url, string? userAgent = null, string? referer = null, string? origin = null, bool audioOnly = false)
    {
        if (!BeginRequest(title)) return;
        static string? Blank(string? v) => string.IsNullOrWhiteSpace(v) ? null : v;
        var source = new PlaySourceDto(title, url, "auto", new PlaybackProfileDto(Blank(userAgent), Blank(referer), Blank(origin)), null, null, null);
        _historyKey = url;
        var ct = _sessionCts.Token;
        try
        {
            await _settingsService.FetchLatestSettingsAsync(ct);
            ct.ThrowIfCancellationRequested();
            await BeginPlaybackAsync(new PlayRequestDto(title, true, 0, "Url", 0, [source]), 0, audioOnly, false, null);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { }
    }

    /// <summary>
    /// Stops what is playing and clears the per-request state; false when the device check refuses
    /// playback.
    /// </summary>
    private bool BeginRequest(string requestTitle)
    {
        Stop();
        _sessionCts.Dispose();
        _sessionCts = new CancellationTokenSource();
        _request = null;
        _tokenRequest = null;
        _isCatalogSource = false;
        _currentSourceIndex = _progressTicks = 0;
        _startPositionSeconds = 0;
        _fallbackPositionMs = 0;
        _lastEngineErrorDetail = null;
        _historyKey = null;
        Sources.Clear();
        SourceItems.Clear();
        AudioOptions.Clear();
        TextOptions.Clear();
        PositionSeconds = DurationSeconds = 0;
        IsAudioOnly = CanDownload = HasSubtitles = _audioOnlyRequested = false;
        StatusMessage = string.Empty;
        Title = requestTitle;
        if (!_integrityService.IsDeviceCompromised()) return true;
        StatusMessage = "لا يمكن التشغيل على هذا الجهاز";
        return false;
    }

    private async Task BeginPlaybackAsync(PlayRequestDto play, int startSeconds, bool audioOnly, bool branding, int? selectedSourceId)
    {
        _request = play;
        Title = play.Title;
        IsSeekable = play.IsSeekable;
        _startPositionSeconds = startSeconds;
        Sources.AddRange(play.Sources);
        _historyUrl = Sources.FirstOrDefault()?.StreamUrl ?? string.Empty;
        _currentSourceIndex = Math.Max(0, Sources.FindIndex(s => selectedSourceId is not null && s.SourceId == selectedSourceId));
        PopulateSourceItems();
        var settings = _settingsService.GetCurrentSettings();
        IsLogoMaskVisible = settings.LogoMaskEnabled;
        LogoMaskCustomUrl = string.IsNullOrWhiteSpace(settings.LogoMaskCustomUrl) ? null : settings.LogoMaskCustomUrl;
        IsCatalogBrandingVisible = _catalogBrandingEnabled && _isCatalogSource && branding;
        _ = LoadBannerAsync(_sessionCts.Token);
        // A request marked audio-only opens the radio page once playback is ready, as detection does.
        _audioOnlyRequested = audioOnly;
        await RunSourceAsync();
    }

    private async Task LoadBannerAsync(CancellationToken ct)
    {
        try { BannerAdUnitId = await _adsService.GetBannerUnitCodeAsync(ct) ?? string.Empty; }
        catch (OperationCanceledException) { }
    }

    /// <summary>
    /// Plays the source at the current index: a reels source is handed to the reels page, any
    /// other goes through the resolvers. A resolver that throws moves on to the next source.
    /// </summary>
    private async Task RunSourceAsync()
    {
        var ct = _sessionCts.Token;
        try
        {
            if (_currentSourceIndex < Sources.Count && Sources[_currentSourceIndex] is { } reels
                && reels.StreamType.Equals("reels", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var s in SourceItems) s.IsActive = s.Index == _currentSourceIndex;
                ReelsRequested?.Invoke(reels.StreamUrl, Title, reels.Playback.UserAgent ?? string.Empty);
                return;
            }
            QualityOptions = [];
            CurrentQualityLabel = string.Empty;
            await TryNextSourceAsync(ct);
            if (_currentSourceIndex >= Sources.Count)
                IsBuffering = IsPlaying = CanDownload = false;
        }
        catch (OperationCanceledException e) when (e is not TaskCanceledException { InnerException: TimeoutException }) { }
        catch (Exception e) when (!ct.IsCancellationRequested)
        {
            Android.Util.Log.Warn("JalvoZo", $"source {_currentSourceIndex} failed: {e.Message}");
            TryNextSourceOrFail();
        }
    }

    /// <summary>
    /// Moves to the next source; past the last one TryNextSourceAsync shows the all-failed message.
    /// </summary>
    private void TryNextSourceOrFail()
    {
        if (_sessionCts.IsCancellationRequested) return;
        _currentSourceIndex++;
        _ = RunSourceAsync();
    }

    private void PopulateSourceItems()
    {
        SourceItems.Clear();
        for (var i = 0; i < Sources.Count; i++)
        {
            var name = string.IsNullOrWhiteSpace(Sources[i].Name) ? $"سيرفر {i + 1}" : Sources[i].Name;
            SourceItems.Add(new PlayerSourceItem(i, name) { IsActive = i == _currentSourceIndex });
        }
    }

    /// <summary>
    /// Runs on the UI thread through the application's dispatcher (directly when there is none or
    /// when already on it).
    /// </summary>
    private static void MainThreadInvoke(Action action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is null || !dispatcher.IsDispatchRequired) action();
        else dispatcher.Dispatch(action);
    }

    /// <summary>
    /// "/cat/" gateway links answer with a redirect to the stream or a JSON body naming it.
    /// </summary>
    private async Task<PlaySourceDto?> ResolveCatGatewayAsync(PlaySourceDto source)
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, source.StreamUrl);
            if (!string.IsNullOrEmpty(source.Playback.UserAgent)) request.Headers.TryAddWithoutValidation("User-Agent", source.Playback.UserAgent);
            if (!string.IsNullOrEmpty(source.Playback.Referer)) request.Headers.TryAddWithoutValidation("Referer", source.Playback.Referer);
            using var response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, _sessionCts.Token);
            if (!response.IsSuccessStatusCode) return null;
            var url = response.RequestMessage?.RequestUri?.AbsoluteUri ?? source.StreamUrl;
            var mediaType = response.Content.Headers.ContentType?.MediaType ?? string.Empty;
            if (mediaType.Contains("json", StringComparison.OrdinalIgnoreCase))
            {
                var body = await response.Content.ReadFromJsonAsync<JsonElement>(_sessionCts.Token);
                if (!body.TryGetProperty("url", out var u) && !body.TryGetProperty("streamUrl", out u)) return null;
                url = u.GetString() ?? string.Empty;
                if (!Uri.IsWellFormedUriString(url, UriKind.Absolute)) return null;
            }
            var isHls = mediaType.Contains("mpegurl", StringComparison.OrdinalIgnoreCase) || url.Contains(".m3u8", StringComparison.OrdinalIgnoreCase);
            return source with { StreamUrl = url, StreamType = isHls ? "hls" : source.StreamType };
        }
        catch (Exception e) when (e is HttpRequestException or JsonException or TaskCanceledException { InnerException: TimeoutException })
        {
            return null;
        }
    }

    /// <summary>
    /// A ForaFile variant link redirects to its file; the final address is cached per link.
    /// Returns the link itself when it cannot be followed.
    /// </summary>
    private async Task<string> ResolveVariantPlaybackUrlAsync(string url, CancellationToken ct)
    {
        if (_resolvedVariantUrlCache.TryGetValue(url, out var cached)) return cached;
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Head, url);
            using var response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
            if (!response.IsSuccessStatusCode) return url;
            return _resolvedVariantUrlCache[url] = response.RequestMessage?.RequestUri?.AbsoluteUri ?? url;
        }
        catch (Exception e) when (e is HttpRequestException or OperationCanceledException)
        {
            return url;
        }
    }

    /// <summary>
    /// Resolves the other variants in the background so a quality switch starts at once.
    /// </summary>
    private async Task PrefetchRemainingVariantsAsync(IReadOnlyList<ForaFileQualityVariant> variants, string selectedUrl)
    {
        _variantPrefetchCts?.Dispose();
        _variantPrefetchCts = new CancellationTokenSource();
        var ct = _variantPrefetchCts.Token;
        foreach (var variant in variants.Where(v => v.Url != selectedUrl))
        {
            if (ct.IsCancellationRequested) return;
            await ResolveVariantPlaybackUrlAsync(variant.Url, ct);
        }
    }

    private void RefreshDownloadAvailability(PlaySourceDto source)
    {
        _downloadSource = source;
        CanDownload = !IsLive && _downloadService.CanDownload(source);
        DownloadQualityOptions.Clear();
        if (!CanDownload) return;
        foreach (var label in _currentVariants.Count > 0 ? _currentVariants.Select(v => v.Label) : ["الجودة الحالية"])
            DownloadQualityOptions.Add(label);
    }

    private void PlayInPlace(PlaySourceDto source)
    {
        Sources[_currentSourceIndex] = source;
        StatusMessage = null;
        IsBuffering = true;
        _engine?.Play(source, (int)Math.Min(_fallbackPositionMs, int.MaxValue), IsLive, true);
        _fallbackPositionMs = 0L;
    }

    private void KeepPosition()
    {
        if (IsSeekable && _engine is { PositionMs: > 0 } engine)
            _fallbackPositionMs = Math.Max(_fallbackPositionMs, engine.PositionMs);
    }

    private async Task SwitchVariantAsync(ForaFileQualityVariant variant, bool auto)
    {
        KeepPosition();
        var url = await ResolveVariantPlaybackUrlAsync(variant.Url, _sessionCts.Token);
        _currentPlayingVariant = variant;
        _autoQualityMode = auto;
        _lastAutoQualitySwitchAt = DateTime.UtcNow;
        CurrentQualityLabel = auto ? $"Auto ({variant.Label})" : variant.Label;
        PlayInPlace(Sources[_currentSourceIndex] with { StreamUrl = url, StreamType = "mp4" });
    }

    // ---- Engine events ----

    private async void OnEngineError(string detail)
    {
        _lastEngineErrorDetail = detail;
        CurrentSourceHealthy = false;
        IsPlaying = false;
        KeepPosition();
        try
        {
            if (await TryRecoverInPlaceAsync()) return;
        }
        catch (OperationCanceledException) { return; }
        TryNextSourceOrFail();
    }

    /// <summary>
    /// One Alkass link refresh per source, then a lower ForaFile variant in Auto mode; false when
    /// neither applies and the next source has to be tried.
    /// </summary>
    private async Task<bool> TryRecoverInPlaceAsync()
    {
        if (_currentAlkassChannelId is { } channelId && !_alkassRefreshAttempted)
        {
            _alkassRefreshAttempted = true;
            StatusMessage = "جاري تحديث رابط القناة...";
            var url = await _alkassService.GetStreamUrlAsync(channelId, _sessionCts.Token);
            if (!string.IsNullOrWhiteSpace(url))
            {
                PlayInPlace(Sources[_currentSourceIndex] with { StreamUrl = url, StreamType = "hls" });
                return true;
            }
        }
        var index = _currentPlayingVariant is null ? -1 : _currentVariants.ToList().IndexOf(_currentPlayingVariant);
        if (!_autoQualityMode || index <= 0) return false;
        _autoUpgradeFailedHeights.Add(_currentPlayingVariant!.Height);
        await SwitchVariantAsync(_currentVariants[index - 1], auto: true);
        return true;
    }

    private void OnEngineReady()
    {
        IsBuffering = false;
        CurrentSourceHealthy = true;
        StatusMessage = null;
        DurationSeconds = Math.Max(0, (_engine?.DurationMs ?? 0) / 1000.0);
        if (_currentSourceIndex < Sources.Count) PopulateTrackOptions(Sources[_currentSourceIndex]);
        if (_tokenRequest is { ContentType: "Channel" } live && !_liveViewerReporter.IsRunning)
            _liveViewerReporter.Start(live.ContentType, live.ContentId, live.DeviceId);
        if (_audioOnlyRequested) OnEngineAudioOnlyDetected();
    }

    private void OnEngineBufferingChanged(bool buffering) => IsBuffering = buffering;

    private void OnEngineAudioTracksChanged(IReadOnlyList<(string? Label, string? Language)> tracks)
    {
        AudioOptions.Clear();
        foreach (var (label, language) in tracks) AudioOptions.Add(new TrackOption("audio", label ?? "صوت", language));
    }

    private void OnEngineIsPlayingChanged(bool playing)
    {
        IsPlaying = playing;
        if (playing)
        {
            _progressTimer ??= CreateProgressTimer();
            _progressTimer.Start();
            return;
        }
        _progressTimer?.Stop();
        UpdatePosition();
        _ = ReportProgressAsync();
    }

    private async void OnEngineAudioOnlyDetected()
    {
        if (IsAudioOnly) return;
        IsAudioOnly = true;
        if (AudioOnlyDetectedAsync is { } showRadio) await showRadio();
    }

    private void OnEngineEnded()
    {
        IsPlaying = false;
        _progressTimer?.Stop();
        UpdatePosition();
        _ = ReportProgressAsync();
    }

    // ---- Progress reporting ----

    private System.Timers.Timer CreateProgressTimer()
    {
        var timer = new System.Timers.Timer(1000);
        timer.Elapsed += (_, _) => MainThreadInvoke(OnProgressTick);
        return timer;
    }

    private void OnProgressTick()
    {
        UpdatePosition();
        // Every 15 s of playback the position goes to the server and the local history.
        if (++_progressTicks % 15 == 0) _ = ReportProgressAsync();
    }

    private void UpdatePosition()
    {
        if (_engine is null) return;
        PositionSeconds = _engine.PositionMs / 1000.0;
        DurationSeconds = Math.Max(0, _engine.DurationMs / 1000.0);
    }

    private async Task ReportProgressAsync()
    {
        // Read before the server report: a new request resets them meanwhile.
        var (position, duration, key, title, url) = ((int)PositionSeconds, (int)DurationSeconds, _historyKey, Title, _historyUrl);
        if (key is null || position <= 0) return;
        try
        {
            if (_tokenRequest is { } t && !IsLive)
                await _progressReporter.ReportAsync(t.ContentType, t.ContentId, t.DeviceId, position, duration);
            await _localWatchHistory.RecordAsync(key, title, url, position, duration);
        }
        catch (Exception e) when (e is IOException or HttpRequestException or OperationCanceledException)
        {
            Android.Util.Log.Warn("JalvoZo", $"progress report failed: {e.Message}");
        }
    }

    // ---- Playback control ----

    public void Pause() => _engine?.Pause();

    public void Resume() => _engine?.Resume();

    public void SeekBy(int seconds)
    {
        if (_engine is null || !IsSeekable) return;
        _engine.SeekTo(Math.Max(0, _engine.PositionMs + seconds * 1000L));
    }

    public void OnAppBackgrounded()
    {
        _wasPlayingBeforeBackground = IsPlaying;
        Pause();
    }

    public void OnAppForegrounded()
    {
        if (_wasPlayingBeforeBackground) Resume();
        _wasPlayingBeforeBackground = false;
    }

    /// <summary>
    /// Ends the current request: pending resolution is cancelled, the last position reported and
    /// the renderer stopped.
    /// </summary>
    public void Stop()
    {
        _sessionCts.Cancel();
        _sourceResolveCts?.Cancel();
        _variantPrefetchCts?.Cancel();
        _progressTimer?.Stop();
        UpdatePosition();
        _ = ReportProgressAsync();
        _liveViewerReporter.Stop();
        _engine?.Stop();
        IsPlaying = IsBuffering = false;
    }

    [RelayCommand]
    private void TogglePlayPause()
    {
        if (_engine is null) return;
        if (_engine.IsPlaying) _engine.Pause();
        else _engine.Resume();
        IsPlaying = _engine.IsPlaying;
    }

    [RelayCommand]
    private void ToggleMute() => IsMuted = !IsMuted;

    partial void OnVolumeChanged(double value)
    {
        if (value > 0 && IsMuted) IsMuted = false;
        ApplyVolume();
    }

    partial void OnIsMutedChanged(bool value) => ApplyVolume();

    partial void OnIsSeekableChanged(bool value) => OnPropertyChanged(nameof(ShowSeekOverlay));

    private void ApplyVolume()
    {
        if (_engine is not null) _engine.Volume = IsMuted ? 0f : (float)Math.Clamp(Volume, 0, 1);
    }

    [RelayCommand]
    private void ToggleLock()
    {
        CloseAllPopups();
        IsLocked = !IsLocked;
    }

    [RelayCommand]
    private void CloseAllPopups()
    {
        IsSourceMenuVisible = IsQualityMenuVisible = IsTracksMenuVisible = false;
        IsVolumePanelVisible = IsSleepTimerMenuVisible = IsDownloadMenuVisible = false;
    }

    /// <summary>
    /// Opening one popup closes the others; nothing opens while the controls are locked.
    /// </summary>
    private bool ShowOnly(bool open)
    {
        CloseAllPopups();
        return open && !IsLocked;
    }

    [RelayCommand]
    private void ToggleSourceMenu() => IsSourceMenuVisible = ShowOnly(!IsSourceMenuVisible);
    [RelayCommand]
    private void ToggleQualityMenu() => IsQualityMenuVisible = ShowOnly(!IsQualityMenuVisible && QualityOptions.Count > 0);
    [RelayCommand]
    private void ToggleTracksMenu() => IsTracksMenuVisible = ShowOnly(!IsTracksMenuVisible && HasTrackChoices);
    [RelayCommand]
    private void ToggleDownloadMenu() => IsDownloadMenuVisible = ShowOnly(!IsDownloadMenuVisible && CanDownload);
    [RelayCommand]
    private void ToggleVolumePanel() => IsVolumePanelVisible = ShowOnly(!IsVolumePanelVisible);
    [RelayCommand]
    private void ToggleSleepTimerMenu() => IsSleepTimerMenuVisible = ShowOnly(!IsSleepTimerMenuVisible);

    [RelayCommand]
    private void Cast()
    {
        _wasPlayingBeforeCast = IsPlaying;
        PlayerControlBridge.ShowCastPickerRequested?.Invoke();
    }

    [RelayCommand]
    private void ToggleOrientation() =>
        IsLandscapeOrientation = PlayerControlBridge.ToggleOrientationRequested?.Invoke() ?? !IsLandscapeOrientation;

    [RelayCommand]
    private void EnterPip() => PlayerControlBridge.EnterPipRequested?.Invoke();

    /// <summary>
    /// The activity answers whether the system bars are now shown; fullscreen is their absence.
    /// </summary>
    [RelayCommand]
    private void ToggleFullscreen() =>
        IsFullscreen = PlayerControlBridge.ToggleFullscreenRequested?.Invoke() is { } barsShown ? !barsShown : !IsFullscreen;

    /// <summary>
    /// Called with the item picked in one of the overlay's lists.
    /// </summary>
    public void SelectOption(object? item)
    {
        switch (item)
        {
            case PlayerSourceItem source: SelectSourceCommand.Execute(source); break;
            case SleepTimerOption timer: SetSleepTimerCommand.Execute(timer); break;
            case TrackOption track: SelectTrackCommand.Execute(track); break;
            case string quality when IsDownloadMenuVisible: DownloadCommand.Execute(quality); break;
            case string quality: SelectQualityCommand.Execute(quality); break;
        }
    }

    [RelayCommand]
    private void SelectSource(PlayerSourceItem item)
    {
        CloseAllPopups();
        if (item.Index == _currentSourceIndex && IsPlaying) return;
        KeepPosition();
        _currentSourceIndex = item.Index;
        _ = RunSourceAsync();
    }

    [RelayCommand]
    private async Task SelectQualityAsync(string label)
    {
        CloseAllPopups();
        if (label == "Auto")
        {
            _autoQualityMode = true;
            if (_currentPlayingVariant is not null) CurrentQualityLabel = $"Auto ({_currentPlayingVariant.Label})";
            return;
        }
        if (_currentVariants.FirstOrDefault(v => v.Label == label) is { } variant)
            await SwitchVariantAsync(variant, auto: false);
    }

    private void PopulateTrackOptions(PlaySourceDto source)
    {
        if (TextOptions.Count == 0 && !string.IsNullOrWhiteSpace(source.SubtitleUrl))
        {
            TextOptions.Add(new TrackOption("text", "بدون ترجمة"));
            TextOptions.Add(new TrackOption("text", "الترجمة", null, source.SubtitleUrl) { IsSelected = true });
        }
        HasSubtitles = TextOptions.Any(o => o.IsSelected && o.Url is not null);
        OnPropertyChanged(nameof(HasTextOptions));
        OnPropertyChanged(nameof(HasAudioOptions));
        OnPropertyChanged(nameof(HasTrackChoices));
    }

    /// <summary>
    /// Subtitles on or off: the source is played again from the same position with or without its
    /// subtitle file. An audio track makes the renderer prefer its language.
    /// </summary>
    [RelayCommand]
    private void SelectTrack(TrackOption option)
    {
        CloseAllPopups();
        var list = option.Kind == "text" ? TextOptions : AudioOptions;
        foreach (var o in list) o.IsSelected = ReferenceEquals(o, option);
        if (option.Kind == "audio") _engine?.PreferAudioLanguage(option.Language);
        if (option.Kind != "text" || _currentSourceIndex >= Sources.Count) return;
        HasSubtitles = option.Url is not null;
        KeepPosition();
        PlayInPlace(Sources[_currentSourceIndex] with { SubtitleUrl = option.Url });
    }

    [RelayCommand]
    private void SetSleepTimer(SleepTimerOption option)
    {
        CloseAllPopups();
        _sleepTimer?.Dispose();
        _sleepTimer = null;
        if (option.Minutes <= 0)
        {
            StatusMessage = "تم إلغاء مؤقت النوم";
            return;
        }
        _sleepTimer = new System.Timers.Timer(TimeSpan.FromMinutes(option.Minutes)) { AutoReset = false };
        _sleepTimer.Elapsed += (_, _) => MainThreadInvoke(() =>
        {
            Pause();
            StatusMessage = "تم إيقاف التشغيل بواسطة مؤقت النوم";
        });
        _sleepTimer.Start();
        StatusMessage = $"سيتوقف التشغيل بعد {option.Label}";
    }

    [RelayCommand]
    private async Task DownloadAsync(string? label)
    {
        CloseAllPopups();
        if (_downloadSource is not { } source || IsDownloading) return;
        var variant = _currentVariants.FirstOrDefault(v => v.Label == label);
        var url = variant is null ? source.StreamUrl : await ResolveVariantPlaybackUrlAsync(variant.Url, _sessionCts.Token);
        _downloadId = _downloadService.StartDownload(url, Title, source.Playback);
        IsDownloading = true;
        StatusMessage = "بدأ التحميل...";
    }

    private void OnDownloadProgress(object? sender, DownloadProgressEventArgs e) => MainThreadInvoke(() =>
    {
        if (e.QueueItemId != _downloadId) return;
        if (!e.IsCompleted)
        {
            if (e.Fraction is { } fraction) StatusMessage = $"جاري التحميل {fraction:P0}";
            return;
        }
        IsDownloading = false;
        _downloadId = null;
        StatusMessage = e.Error is null ? "اكتمل التحميل" : $"فشل التحميل — {e.Error}";
    });

    public void Dispose()
    {
        Stop();
        DetachEngine();
        _downloadService.ProgressChanged -= OnDownloadProgress;
        _progressTimer?.Dispose();
        _sleepTimer?.Dispose();
        foreach (var cts in new[] { _sourceResolveCts, _variantPrefetchCts, _autoDowngradeCts, _autoUpgradeCts, _pendingUpgradeCheckCts, _cooldownRetryCts, _sessionCts })
            cts?.Dispose();
        GC.SuppressFinalize(this);
    }
}
