/*
 * Builds the Android app host by registering fonts, the custom video, banner-ad and D-pad
 * handlers, and the app's services and pages in the dependency-injection container. Clients for
 * the app's own API share one configuration (API key header, 15-second timeout) and one handler
 * chain that ends in the primary handler from CertificatePinning. Stream resolvers get bare typed
 * clients with a 10-second timeout. Pages and view models are transient, so each resolve yields a
 * fresh instance, while the ad, integrity, capture, download, storage and update services are
 * singletons shared for the app's lifetime.
 */
using AlveRex.Player.Platforms.Android;
using AlveRex.Player.Services;
using AlveRex.Player.ViewModels;
using AlveRex.Player.Views;
using AlveRex.Shared;
using AlveRex.Shared.Security;

namespace AlveRex.Player;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts =>
			{
				// The second argument is the alias that views use as FontFamily, and the first
				// must match a font file bundled with the app.
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");

                // The Cairo faces are registered alongside OpenSans under their own aliases, so
                // views can pick either family by alias.
                fonts.AddFont("Cairo-Regular.ttf", "CairoRegular");
                fonts.AddFont("Cairo-Bold.ttf", "CairoBold");
            })
            .ConfigureMauiHandlers(handlers =>
            {
                // Register our ExoPlayer custom video+controls view + the banner ad view handler.
                handlers.AddHandler<AlveRex.Player.Views.ExoVideoView,  AlveRex.Player.Platforms.Android.ExoVideoViewHandler>();
                handlers.AddHandler<AlveRex.Player.Views.BannerAdView,  AlveRex.Player.Platforms.Android.BannerAdViewHandler>();
                // Register the D-pad (TV remote) input layer.
                AlveRex.Player.Platforms.Android.TvFocus.Register();
            });

        // Delegating handlers must be transient because the factory builds a new handler instance
        // for each pipeline it creates, and one handler instance cannot sit in two pipelines.
        builder.Services.AddTransient<SigningHandler>();
        builder.Services.AddTransient<AppSignatureHandler>();
        builder.Services.AddTransient<ApiAccessBlockHandler>();

        // Handlers run in the order they are added: ApiAccessBlockHandler sees each outgoing
        // request first, then SigningHandler, then AppSignatureHandler, and the primary handler
        // sends it. Responses pass back in reverse order. Reordering changes what each handler
        // sees, because AppSignatureHandler currently receives the request only after
        // SigningHandler has processed it.
        builder.Services.AddHttpClient<PlayerAdsService>(ConfigureApiHttpClient)
          .AddHttpMessageHandler<ApiAccessBlockHandler>()
          .AddHttpMessageHandler<SigningHandler>()
          .AddHttpMessageHandler<AppSignatureHandler>()
          .ConfigurePrimaryHttpMessageHandler(CertificatePinning.CreatePrimaryHandler);
        // This client uses the same chain and configuration as the ads client. Each typed client
        // gets its own pipeline, so any change to the chain must be repeated for all five API
        // clients.
        builder.Services.AddHttpClient<StreamResolveService>(ConfigureApiHttpClient)
          .AddHttpMessageHandler<ApiAccessBlockHandler>()
          .AddHttpMessageHandler<SigningHandler>()
          .AddHttpMessageHandler<AppSignatureHandler>()
          .ConfigurePrimaryHttpMessageHandler(CertificatePinning.CreatePrimaryHandler);
        builder.Services.AddHttpClient<WatchProgressReporter>(ConfigureApiHttpClient)
          .AddHttpMessageHandler<ApiAccessBlockHandler>()
          .AddHttpMessageHandler<SigningHandler>()
          .AddHttpMessageHandler<AppSignatureHandler>()
          .ConfigurePrimaryHttpMessageHandler(CertificatePinning.CreatePrimaryHandler);
        builder.Services.AddHttpClient<LiveViewerReporter>(ConfigureApiHttpClient)
          .AddHttpMessageHandler<ApiAccessBlockHandler>()
          .AddHttpMessageHandler<SigningHandler>()
          .AddHttpMessageHandler<AppSignatureHandler>()
          .ConfigurePrimaryHttpMessageHandler(CertificatePinning.CreatePrimaryHandler);
        builder.Services.AddHttpClient<PlayerGeneralSettingsService>(ConfigureApiHttpClient)
          .AddHttpMessageHandler<ApiAccessBlockHandler>()
          .AddHttpMessageHandler<SigningHandler>()
          .AddHttpMessageHandler<AppSignatureHandler>()
          .ConfigurePrimaryHttpMessageHandler(CertificatePinning.CreatePrimaryHandler);

        // Resolver clients get only the 10-second timeout. They carry no X-Api-Key header, have no
        // delegating handlers and use the factory's default primary handler, so requests to
        // resolver hosts do not pass through the signing or certificate-pinning setup.
        builder.Services.AddHttpClient<ElahmadStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<AlooyTvStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<CimaLightStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<WecimaStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<QanwatLiveStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<ParsaTvStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<WorldsTvMobileStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<QfilmStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<AflaamStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<GoSportStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<BtolatStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<VidaraaStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<VidmolyStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<PackedHlsStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<VkStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<YouTubeLiveStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<TwitchStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<KickStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<TikTokStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<DirectVideoPageResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<KnownEmbedStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<OkRuStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<AkwamStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<HyperWatchingStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<DailymotionStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<EgyDeadStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<EmbedSeekStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<YacineStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<RuyasStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<GeneralTvStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<OstoraStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<Aflam4YouStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<EconfigStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<UniversalStreamExtractor>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<UniversalIframeStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<DaddyLiveStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<EpiEmbedsStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<VideoCdnStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<GomStreamStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<YasirTvStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<PlaymateStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<KoraPlusStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<GenericM3u8PageResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<Man1tedStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<WideIptvStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<CdnLiveTvStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<MyElitepStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<FootArchivesStreamResolver>(ConfigureResolverHttpClient);
        // These resolvers are registered without AddHttpClient, so they get no factory-configured
        // HttpClient or timeout here. Their constructor dependencies must come from other
        // registrations.
        builder.Services.AddTransient<QuotarevivalStreamResolver>();
        builder.Services.AddTransient<WristprayStreamResolver>();
        builder.Services.AddTransient<FilemoonStreamResolver>();
        builder.Services.AddHttpClient<SaveFilesStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddTransient<ForaFileStreamResolver>();
        builder.Services.AddHttpClient<GovidLiveStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<Drama4AllStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<AloulaStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<SnrtLiveStreamResolver>(ConfigureResolverHttpClient);
        // AlkassService uses the resolver configuration rather than the API one, so it gets the
        // 10-second timeout and no API key header.
        builder.Services.AddHttpClient<AlkassService>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<VoeStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<Mp4UploadStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<GozoWatchStreamResolver>(ConfigureResolverHttpClient);
        builder.Services.AddHttpClient<FacebookVideoStreamResolver>(ConfigureResolverHttpClient);

        builder.Services.AddTransient<LockpopStreamResolver>();
        builder.Services.AddTransient<XstreamEmbedStreamResolver>();
        builder.Services.AddSingleton<AdMobPlayerAdService>();
        // The factory passes the container's single AdMobPlayerAdService into AdMobProvider, so
        // the provider and any direct consumer share one instance rather than the provider getting
        // its own.
        builder.Services.AddSingleton<AdMobProvider>(sp => new AdMobProvider(sp.GetRequiredService<AdMobPlayerAdService>()));
        builder.Services.AddSingleton<SmartlinkPlayerAdService>();
        // Anything that asks for IPlayerAdService receives DispatchingPlayerAdService, a single
        // instance created on first resolve.
        builder.Services.AddSingleton<IPlayerAdService, DispatchingPlayerAdService>();
        // Each interface maps to an Android implementation. As singletons, they are created on
        // first resolve and the same instance is handed to every consumer afterwards.
        builder.Services.AddSingleton<IDeviceIntegrityService, DeviceIntegrityService>();
        builder.Services.AddSingleton<INetworkCaptureGuard, NetworkCaptureGuard>();
        builder.Services.AddSingleton<IHeadlessStreamCapturer, AndroidHeadlessStreamCapturer>();
        builder.Services.AddSingleton<IPlayerDownloadService, AndroidPlayerDownloadService>();
        // App-private store for the user-saved URL list.
        builder.Services.AddSingleton<SavedUrlsStore>();
        // As a singleton, this service is one instance shared by every page that resolves it.
        builder.Services.AddSingleton<LocalWatchHistoryService>();

        // Forced-update / maintenance check.
        builder.Services.AddSingleton<PlayerUpdateService>();

        // Because it is transient, each resolve yields a new PlayerViewModel, and the container
        // keeps no view-model state between resolves.
        builder.Services.AddTransient<PlayerViewModel>();
        // Pages are transient, so each page resolved from the container is a new instance and not
        // a reused one.
        builder.Services.AddTransient<MainPage>();
        builder.Services.AddTransient<SavedUrlsPage>();
        builder.Services.AddTransient<AddUrlPage>();
        builder.Services.AddTransient<ReelsPage>();
        builder.Services.AddTransient<RadioPlayerPage>();
        builder.Services.AddTransient<PrivacyPolicyPage>();
        // The full-screen update/maintenance wall.
        builder.Services.AddTransient<ForcedUpdatePage>();

        // Build freezes the container, so any new registration must be added before this call.
        return builder.Build();
    }

    /// <summary>
    /// Runs on each HttpClient the factory creates for the five API typed clients. It adds the API
    /// key from ApiConstants as a default header on every request and caps each whole request at 15
    /// seconds. A request that exceeds the cap is cancelled, and HttpClient throws
    /// TaskCanceledException.
    /// </summary>
    internal static void ConfigureApiHttpClient(HttpClient client)
    {
        client.DefaultRequestHeaders.Add("X-Api-Key", ApiConstants.ApiKeyValue);
        client.Timeout = TimeSpan.FromSeconds(15);
    }

    /// <summary>
    /// Leaves headers untouched and sets only a 10-second timeout, which is shorter than the 15
    /// seconds the API clients get.
    /// </summary>
    internal static void ConfigureResolverHttpClient(HttpClient client)
    {
        client.Timeout = TimeSpan.FromSeconds(10);
    }
}
