using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using AlveRex.Player.Services;
using AlveRex.Player.Platforms.Android;
using AlveRex.Shared.Dtos;
#if ANDROID
using AlveRex.Shared.Enums;
#endif
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using static Android.Media.Session.MediaSession;

namespace AlveRex.Player.ViewModels;

public partial class PlayerViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Invoked when playback turns out to carry no video; null means nobody is listening.
    /// </summary>
    public Func<Task>? AudioOnlyDetectedAsync;
    private readonly PlayerAdsService _adsService;
    private readonly IPlayerAdService _adPlayer;
    private readonly StreamResolveService _resolver;
    private readonly WatchProgressReporter _progressReporter;
    private readonly LiveViewerReporter _liveViewerReporter;
    private readonly LocalWatchHistoryService _localWatchHistory;
    private readonly IDeviceIntegrityService _integrityService;
    private readonly IPlayerDownloadService _downloadService;
    // Detail from the most recent engine error.
    private string? _lastEngineErrorDetail;

    private readonly OstoraStreamResolver _ostoraResolver;
    private readonly YasirTvStreamResolver _yasirTvResolver;
    private readonly GenericM3u8PageResolver _genericM3u8Resolver;
    private readonly Man1tedStreamResolver _man1tedResolver;
    private readonly WideIptvStreamResolver _wideIptvResolver;
    private readonly CdnLiveTvStreamResolver _cdnLiveTvResolver;
    private readonly MyElitepStreamResolver _myElitepResolver;
    private readonly ForaFileStreamResolver _foraFileResolver;
    private readonly YouTubeLiveStreamResolver _youTubeLiveResolver;
    private readonly BtolatStreamResolver _btolatResolver;
    private readonly DailymotionStreamResolver _dailymotionResolver;
    private readonly FootArchivesStreamResolver _footArchivesResolver;
    private readonly YacineStreamResolver _yacineResolver;
    private readonly RuyasStreamResolver _ruyasResolver;
    private readonly GeneralTvStreamResolver _generalTvResolver;
    private readonly AflaamStreamResolver _aflaamResolver;
    private readonly Aflam4YouStreamResolver _aflam4YouResolver;
    private readonly AlooyTvStreamResolver _alooyTvResolver;
    private readonly CimaLightStreamResolver _cimaLightResolver;
    private readonly DaddyLiveStreamResolver _daddyLiveResolver;
    private readonly EpiEmbedsStreamResolver _epiEmbedsResolver;
    private readonly VideoCdnStreamResolver _videoCdnResolver;
    private readonly GomStreamStreamResolver _gomStreamResolver;
    private readonly Drama4AllStreamResolver _drama4AllResolver;
    private readonly EconfigStreamResolver _econfigResolver;
    private readonly EgyDeadStreamResolver _egyDeadResolver;
    private readonly ElahmadStreamResolver _elahmadResolver;
    private readonly EmbedSeekStreamResolver _embedSeekResolver;
    private readonly FilemoonStreamResolver _filemoonResolver;
    private readonly GoSportStreamResolver _goSportResolver;
    private readonly GovidLiveStreamResolver _govidLiveResolver;
    private readonly AkwamStreamResolver _akwamResolver;
    private readonly HyperWatchingStreamResolver _hyperWatchingResolver;
    private readonly KickStreamResolver _kickResolver;
    private readonly KnownEmbedStreamResolver _knownEmbedResolver;
    private readonly KoraPlusStreamResolver _koraPlusResolver;
    private readonly LockpopStreamResolver _lockpopResolver;
    private readonly Mp4UploadStreamResolver _mp4UploadResolver;
    private readonly GozoWatchStreamResolver _gozoWatchResolver;
    private readonly OkRuStreamResolver _okRuResolver;
    private readonly PackedHlsStreamResolver _packedHlsResolver;
    private readonly ParsaTvStreamResolver _parsaTvResolver;
    private readonly PlaymateStreamResolver _playmateResolver;
    private readonly QanwatLiveStreamResolver _qanwatLiveResolver;
    private readonly QfilmStreamResolver _qfilmResolver;
    private readonly QuotarevivalStreamResolver _quotarevivalResolver;
    private readonly SaveFilesStreamResolver _saveFilesResolver;
    private readonly TikTokStreamResolver _tikTokResolver;
    private readonly TwitchStreamResolver _twitchResolver;
    private readonly VidaraaStreamResolver _vidaraaResolver;
    private readonly VidmolyStreamResolver _vidmolyResolver;
    private readonly VkStreamResolver _vkResolver;
    private readonly WecimaStreamResolver _wecimaResolver;
    private readonly WorldsTvMobileStreamResolver _worldsTvMobileResolver;
    private readonly WristprayStreamResolver _wristprayResolver;
    private readonly XstreamEmbedStreamResolver _xstreamEmbedResolver;
    private readonly UniversalIframeStreamResolver _universalIframeResolver;
    private readonly AloulaStreamResolver _aloulaResolver;
    private readonly AlkassService _alkassService;
    private readonly VoeStreamResolver _voeResolver;
    private readonly SnrtLiveStreamResolver _snrtLiveResolver;
    private readonly DirectVideoPageResolver _directVideoPageResolver;
    private readonly FacebookVideoStreamResolver _facebookVideoResolver;
    private readonly PlayerGeneralSettingsService _settingsService;
    private bool _isCatalogSource;
    private ForaFileQualityVariant? _currentPlayingVariant; // tracks currently-playing ForaFile quality variant

    // Background pre-fetch cts — aborted when user switches to a new source
    private CancellationTokenSource? _variantPrefetchCts;
    /// <summary>
    /// Separate tokens let a pending downgrade, upgrade, upgrade check and cooldown retry each be
    /// cancelled without touching the others.
    /// </summary>
    private CancellationTokenSource? _autoDowngradeCts;
    private CancellationTokenSource? _autoUpgradeCts;
    /// <summary>
    /// Variant an upgrade was started from, kept so the pending upgrade check has something to
    /// compare against.
    /// </summary>
    private ForaFileQualityVariant? _pendingUpgradeFromVariant;
    private CancellationTokenSource? _pendingUpgradeCheckCts;
    private CancellationTokenSource? _cooldownRetryCts;

    /// <summary>
    /// Null until an engine is attached; every use has to allow for that.
    /// </summary>
    private AlveRex.Player.Platforms.Android.ExoPlayerEngine? _engine;

    // Multi-view slots and their grid placement.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMultiViewActive))]
    [NotifyPropertyChangedFor(nameof(ShowSeekOverlay))]
    private PlayerSlotViewModel? extra1Slot;
    [ObservableProperty]
    private PlayerSlotViewModel? extra2Slot;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanAddMoreChannels))]
    private PlayerSlotViewModel? extra3Slot;
    /// <summary>
    /// Grid placement of each tile; the view binds these row, column and span values, so every tile
    /// must have them set together to avoid overlapping cells.
    /// </summary>
    [ObservableProperty]
    private int primaryRow;
    [ObservableProperty]
    private int primaryColumn;
    [ObservableProperty]
    private int extra1Row;
    [ObservableProperty]
    private int extra1Column;
    [ObservableProperty]
    private int extra1RowSpan;
    [ObservableProperty]
    private int extra1ColumnSpan;
    [ObservableProperty]
    private int extra2Row;
    [ObservableProperty]
    private int extra2Column;
    [ObservableProperty]
    private int extra2RowSpan;
    [ObservableProperty]
    private int extra2ColumnSpan;
    [ObservableProperty]
    private int extra3Row;
    [ObservableProperty]
    private int extra3Column;
    [ObservableProperty]
    private int extra3RowSpan;
    [ObservableProperty]
    private int extra3ColumnSpan;

    [ObservableProperty]
    private bool isAudioOnly;

    /// <summary>
    /// A play request arrives in one of these two forms, so either field may be null.
    /// </summary>
    private PlayRequestDto? _request;
    private TokenPlayRequestDto? _tokenRequest;
    /// <summary>
    /// Index into the current request's source list; it has to stay in range whenever the list
    /// changes.
    /// </summary>
    private int _currentSourceIndex;
    /// <summary>
    /// Start offset in whole seconds, while the fallback position below is kept in milliseconds; 90
    /// seconds corresponds to 90000 ms.
    /// </summary>
    private int _startPositionSeconds;
    private long _fallbackPositionMs;

    // Cancellation token for the active resolve/play chain, cancelled on every source switch.
    private CancellationTokenSource? _sourceResolveCts;
    // --- Alkass refresh state ---
    // Channel id of the Alkass source playing right now, if it is one.
    private int? _currentAlkassChannelId;
    // At most one in-place refresh-and-retry per Alkass source.
    private bool _alkassRefreshAttempted;

    /// <summary>
    /// Timers.Timer fires on a thread-pool thread, so handlers that touch bound properties need to
    /// marshal to the UI thread.
    /// </summary>
    private System.Timers.Timer? _progressTimer;

    [ObservableProperty]
    private bool isCatalogBrandingVisible;
    /// <summary>
    /// Starts enabled; the visible flag above is what the view binds to.
    /// </summary>
    private bool _catalogBrandingEnabled = true;

    // Logo mask watermark (overlay only).
    [ObservableProperty]
    private bool isLogoMaskVisible = false;

    [ObservableProperty]
    private string? logoMaskCustomUrl = null;
    private ChannelLogoMaskDto? _channelLogoMask;
    /// <summary>
    /// When free positioning is on, the mask is placed by percentages of the container size, for
    /// example 10% of a 400-wide container gives 40.
    /// </summary>
    private bool _logoMaskFreePositionActive;
    private double _logoMaskFreeXPct;
    private double _logoMaskFreeYPct;
    private double _logoMaskFreeWidthPct;
    private double _logoMaskFreeHeightPct;
    /// <summary>
    /// Container size the percentages are resolved against; zero until a layout pass reports it.
    /// </summary>
    private double _logoMaskContainerWidth;
    private double _logoMaskContainerHeight;
    [ObservableProperty]
    private bool isSeekable;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasStatusMessage))] 
    private string statusMessage = string.Empty;

    [ObservableProperty]
    private double positionSeconds;

    [ObservableProperty]
    private double durationSeconds;

    [ObservableProperty]
    private bool isShowingPreRoll;

    [ObservableProperty]
    private bool isSkipIntroVisible;

    /// <summary>
    /// Banner ad unit ID; empty when no banner is configured.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasBanner))]
    private string bannerAdUnitId = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowSeekOverlay))]
    private bool isLocked;


    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PlayPauseIconSource))]
    private bool isPlaying;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAnyPopupOpen))]
    private bool isSourceMenuVisible;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAnyPopupOpen))]
    private bool isQualityMenuVisible;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAnyPopupOpen))]
    private bool isTracksMenuVisible;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(VolumeIconSource))]
    private bool isMuted;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAnyPopupOpen))]
    private bool isVolumePanelVisible;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAnyPopupOpen))]
    private bool isSleepTimerMenuVisible;
    private System.Timers.Timer? _sleepTimer;
    [ObservableProperty]
    private bool canDownload;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAnyPopupOpen))]
    private bool isDownloadMenuVisible;
    [ObservableProperty]
    private bool isDownloading;
    // The player page opens in immersive mode (MainActivity.EnterPlayerMode).
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullscreenGlyph))]
    [NotifyPropertyChangedFor(nameof(FullscreenIconSource))]
    private bool isFullscreen = true;
    // Orientation the Activity is currently locked to.
    [ObservableProperty]
    private bool isLandscapeOrientation;
    [ObservableProperty]
    private bool isCasting;
    private PlayerSlotViewModel? _audioFocusedSlot;
    [ObservableProperty]
    private bool hasSubtitles;
    /// <summary>
    /// Remembered so playback can be restored after casting stops or the app returns from the
    /// background.
    /// </summary>
    private bool _wasPlayingBeforeCast;
    private bool _wasPlayingBeforeBackground;

    public event Action<string, string, string>? ReelsRequested;

    public event Action<string, string>? YouTubeEmbedRequested;

    /// <summary>
    /// Multi-view is keyed on the first extra slot alone, so filling Extra2Slot or Extra3Slot while
    /// Extra1Slot is null does not count as multi-view.
    /// </summary>
    public bool IsMultiViewActive => Extra1Slot != null;
    /// <summary>
    /// The third extra slot is the last one, so only its being empty decides whether another
    /// channel can be added.
    /// </summary>
    public bool CanAddMoreChannels => Extra3Slot == null;
}
