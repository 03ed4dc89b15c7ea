/*
 * Drives the player app end to end, one test per job, through the shared PlayerApp host. Deep
 * links arrive as view intents on the running activity, pages are awaited by polling the current
 * page, and handlers or OnAppearing are invoked by reflection because nothing displays the pages.
 * Playback is judged from the renderer behind a page's video view. The running app's own API chain
 * is refused by the signature check, so several tests repeat the job through a PlayerRun over a
 * fresh view model. The app, activity, backend settings and static bridges are shared, so the
 * tests sit in one collection and put back what they change.
 */
using System.Net;
using System.Net.Http.Json;
using System.Reflection;
using AlveRex.MauiHost;
using AlveRex.Player;
using AlveRex.Player.Services;
using AlveRex.Player.ViewModels;
using AlveRex.Player.Views;
using AlveRex.Shared;
using AlveRex.Shared.Dtos;
using AlveRex.Tests.Support;
using Android.Content;
using Android.Gms.Ads;
using Android.Views;
using AndroidX.Media3.ExoPlayer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using AlertDialog = Android.App.AlertDialog;

namespace AlveRex.Tests.Player;

/// <summary>One test a job (P1–P10), each through the app as MainActivity and MauiProgram start it.</summary>
[Collection("player")]
public class PlayerJobTests
{
    /// <summary>
    /// Every expected stream URL is built from this base, e.g. Base + "media/vod/saved.m3u8".
    /// </summary>
    private static readonly string Base = ApiConstants.BaseUrl;

    /// <summary>
    /// Hands the link to the already running activity as a new ACTION_VIEW intent, the path the
    /// platform takes for a deep link while the app is open.
    /// </summary>
    internal static void Open(string link) =>
        PlayerApp.Device.CallActivityOnNewIntent(PlayerApp.Activity, new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)));

    /// <summary>
    /// Polls until the shell's current page is a T and returns it, passing the type name as the
    /// wait's description.
    /// </summary>
    internal static Task<T> PageAsync<T>() where T : Page => Wait.Until(() => PlayerApp.CurrentPage as T, what: typeof(T).Name);

    /// <summary>
    /// The name must match exactly one instance method, public or not; otherwise GetMethod throws
    /// or the null-forgiving dereference fails. Handlers are called with a null sender where they
    /// ignore it.
    /// </summary>
    internal static object? Call(object target, string method, params object?[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(target, args);

    /// <summary>What the platform does when a page comes on screen (no renderer shows pages here).</summary>
    internal static void Appear(Page page) => page.GetType().GetMethod("OnAppearing", BindingFlags.Instance | BindingFlags.NonPublic, [])!.Invoke(page, null);

    /// <summary>The renderer of the player page's video view.</summary>
    internal static StandInExoPlayer Renderer(MainPage page) => (StandInExoPlayer)page.FindByName<ExoVideoView>("VideoView").Engine.Player;

    [Fact]
    public async Task P1_SavedLinkIsAddedListedAndPlayed()
    {
        // The absolute route resets to the saved-list tab, so the relative push below leaves the
        // list under the add page.
        await PlayerApp.Shell.GoToAsync("//SavedUrlsPage");
        await PlayerApp.Shell.GoToAsync("AddUrlPage");
        var add = await PageAsync<AddUrlPage>();
        add.FindByName<Entry>("TitleEntry").Text = "قناة محفوظة";
        add.FindByName<Entry>("UrlEntry").Text = Base + "media/vod/saved.m3u8";
        // Saving is expected to return to the list, which the next wait picks up.
        Call(add, "OnSaveClicked", null, EventArgs.Empty);
        var list = await PageAsync<SavedUrlsPage>();
        // Raises OnAppearing by hand, as the platform would on return to the list, before waiting
        // for the row text.
        Appear(list);
        await Wait.Until(() => PageText.Describe(list).Any(l => l.StartsWith("- قناة محفوظة")), what: "the saved row");
        // The entry is read back from the store so the tap carries the stored record, and its Url
        // is the URI playback must reach.
        var entry = (await PlayerApp.Services.GetRequiredService<SavedUrlsStore>().LoadAsync()).First(e => e.Title == "قناة محفوظة");
        // The tapped entry travels on the sender's BindingContext, so a bare Label carrying it is
        // enough.
        Call(list, "OnEntryTapped", new Label { BindingContext = entry }, new TappedEventArgs(null));
        var player = await PageAsync<MainPage>();
        // A ready state on any other URI keeps the wait going.
        await Wait.Until(() => Renderer(player) is { PlaybackState: AndroidX.Media3.Common.IPlayer.StateReady, CurrentMediaItem.Uri: var u } && u == entry.Url, what: "playback");
    }

    [Fact]
    public async Task P2_NewerPlayerVersionShowsBannerAndUpdateOpensLink()
    {
        // The settings are read as raw JSON so the whole object can be put back unchanged
        // afterwards.
        var settings = await Backend.Client.GetFromJsonAsync<System.Text.Json.Nodes.JsonObject>("api/settings/general");
        // DeepClone keeps the saved copy intact while the clone's three update fields are
        // overwritten.
        var newer = settings!.DeepClone();
        (newer["playerLatestVersionCode"], newer["playerLatestVersionName"], newer["playerUpdateUrl"]) = (7, "v7", "https://alverex.example/player.apk");
        await Backend.Client.PutAsJsonAsync("api/settings/general", newer);
        // The finally restores the backend settings even when an assertion fails, since other
        // tests read them.
        try
        {
            // The page comes from the container with its settings service replaced by one over
            // PlayerApp.Api(), so the banner reflects the settings just put.
            var page = ActivatorUtilities.CreateInstance<SavedUrlsPage>(PlayerApp.With(new PlayerGeneralSettingsService(PlayerApp.Api())));
            Appear(page);
            var banner = page.FindByName<UpdateBannerView>("UpdateBanner");
            await Wait.Until(() => banner.IsVisible, what: "the banner");
            Assert.Contains("v7", PageText.Describe(page));
            // The launcher records every URI it opens, so the click is proven by the configured
            // link appearing there.
            Call(banner, "OnUpdateClicked", null, EventArgs.Empty);
            await Wait.Until(() => HeadlessHost.Launcher.Opened.Any(u => u.ToString() == "https://alverex.example/player.apk"), what: "the link");
        }
        finally { await Backend.Client.PutAsJsonAsync("api/settings/general", settings); }
    }

    [Fact]
    public async Task P3_DeepLinkTokenOpensPlayerAndResolvesBehindTheSignatureCheck()
    {
        // The type, id and device here are repeated in both the link and the request below.
        var token = await PlayerApp.TokenAsync("Movie", 2, "dev-p3");
        // seekable=1 and start=0 match the true and 0 passed in the request further down.
        Open($"alverexplayer://play?token={token}&title=%D9%84%D9%8A%D9%84%D8%A9&seekable=1&start=0&type=Movie&id=2&device=dev-p3");
        var vm = (PlayerViewModel)(await PageAsync<MainPage>()).BindingContext;
        // The app's own chain is refused by the signature check on the stand-in.
        await Wait.Until(() => vm.Title == "ليلة" && vm.StatusMessage == "تعذّر تجهيز البث، حاول مرة أخرى", what: "the refused resolve");
        // The run drives a fresh view model past the check; using disposes it at the end of the
        // test.
        using var run = new PlayerRun(PlayerApp.ViewModel());
        await run.Vm.StartAsync(new TokenPlayRequestDto("ليلة", token, true, 0, "Movie", 2, "dev-p3"));
        // UntilReadyAsync yields the run's outcome as "ready <url>", so the token resolves to
        // movie 2's stream.
        Assert.Equal($"ready {Base}media/vod/movie2.m3u8", await run.UntilReadyAsync());
        // The title ends as the resolved catalog title, not the one in the request.
        Assert.Equal("ليلة القاهرة", run.Vm.Title);
    }

    [Fact]
    public async Task P4_CatalogSourcesFallBackToTheNextOneThatPlays()
    {
        // Channel 1's catalog lists an HD source under media/gone before an SD one under
        // media/live.
        var token = await PlayerApp.TokenAsync("Channel", 1, "dev-p4");
        using var run = new PlayerRun(PlayerApp.ViewModel());
        await run.Vm.StartAsync(new TokenPlayRequestDto("ch", token, false, 0, "Channel", 1, "dev-p4"));
        await run.UntilReadyAsync();
        // Each attempt is recorded as "error <url>" or "ready <url>"; Distinct drops repeated
        // reports, leaving the failed HD source followed by the SD one that played.
        Assert.Equal([$"error {Base}media/gone/ch1-hd.m3u8", $"ready {Base}media/live/ch1-sd.m3u8"], run.Outcomes.Distinct());

        // A source picked while the one before it still resolves keeps playing, whether that resolver takes the token or not.
        var port = new Uri(Base).Port;
        // Each case puts a page on its own loopback address at the backend's port as source 0, for
        // its resolver, and a direct stream as source 1.
        foreach (var (page, resolver) in new (string, Func<HttpClient, object>)[]
            { ($"http://127.0.0.21:{port}/match/12", h => new FootArchivesStreamResolver(h)), ($"http://127.0.0.22:{port}/watch/film-1", h => new CimaLightStreamResolver(h)) })
        {
            var held = new Held();
            // The resolver is passed in extra with a client over the holding handler, so source
            // 0's resolve stalls on its first request.
            using var picked = PlayerRun.Catalog([PlayerRun.Source(page), PlayerRun.Source(Base + "media/vod/picked.m3u8")], more: resolver(new HttpClient(held)));
            // Source 0 is now mid-resolve when source 1 is picked.
            await held.Arrived.Task;
            picked.Vm.SelectSourceCommand.Execute(picked.Vm.SourceItems[1]);
            await picked.UntilReadyAsync();
            // Released only after source 1 plays, so source 0's resolve finishes late.
            held.Release.SetResult();
            // Awaiting Started makes sure the late completion has been handled before the
            // assertions.
            await picked.Started;
            // The late result must leave the renderer on the picked stream, keep source 1's stream
            // URL and set no status message.
            Assert.Equal((Base + "media/vod/picked.m3u8", Base + "media/vod/picked.m3u8", null),
                (picked.Renderer.CurrentMediaItem?.Uri, picked.Vm.Sources[1].StreamUrl, picked.Vm.StatusMessage));
        }
    }

    /// <summary>Holds a resolver's request until the test releases it, as a slow site does.</summary>
    private sealed class Held() : DelegatingHandler(new HttpClientHandler())
    {
        /// <summary>
        /// Continuations run asynchronously so that SetResult does not run the awaiting code
        /// inline; without it, Release.SetResult() in the test would resume SendAsync on the test's
        /// own thread.
        /// </summary>
        public TaskCompletionSource Arrived { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public TaskCompletionSource Release { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// TrySetResult lets later requests pass through without throwing; every request waits on
        /// Release, then goes to the real handler.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            Arrived.TrySetResult();
            await Release.Task;
            return await base.SendAsync(request, ct);
        }
    }

    [Fact]
    public async Task P5_ControlsDriveTheRenderer()
    {
        // A url= link plays a direct address without a token.
        Open($"alverexplayer://play?url={Uri.EscapeDataString(Base + "media/vod/controls.m3u8")}&title=c");
        var page = await PageAsync<MainPage>();
        var vm = (PlayerViewModel)page.BindingContext;
        await Wait.Until(() => Renderer(page) is { IsPlaying: true, CurrentMediaItem.Uri: var u } && u.EndsWith("controls.m3u8"), what: "playback");
        // Pausing clears PlayWhenReady, and muting sets the volume to exactly 0.
        vm.TogglePlayPauseCommand.Execute(null);
        Assert.False(Renderer(page).PlayWhenReady);
        vm.ToggleMuteCommand.Execute(null);
        Assert.Equal(0f, Renderer(page).Volume);
        vm.ToggleSourceMenuCommand.Execute(null);
        Assert.True(vm.IsSourceMenuVisible && vm.IsAnyPopupOpen);
        // Locking hides the seek overlay and leaves the player fullscreen.
        vm.ToggleLockCommand.Execute(null);
        Assert.False(vm.ShowSeekOverlay);
        Assert.True(vm.IsFullscreen);
        // Behind the check: the source's subtitles, the master playlist's audio tracks, the served banner and logo mask.
        using var run = await PlayerRun.CatalogAsync([PlayerRun.Source(Base + "media/vod/master.m3u8") with { SubtitleUrl = Base + "media/vod/s.vtt" }]);
        await run.UntilReadyAsync();
        Assert.Equal(Base + "media/vod/s.vtt", run.Renderer.CurrentMediaItem!.SubtitleConfigurations.Single().Uri.ToString());
        // Options are labelled by track name with the language code in brackets, in playlist
        // order.
        Assert.Equal(["العربية (ar)", "English (en)"], run.Vm.AudioOptions.Select(o => o.DisplayLabel));
        run.Vm.SelectOption(run.Vm.AudioOptions[1]);
        Assert.Equal(["en"], run.Renderer.TrackSelectionParameters.PreferredAudioLanguages);
        // The first text option turns subtitles off, removing the item's subtitle configuration.
        run.Vm.SelectOption(run.Vm.TextOptions[0]);
        Assert.Empty(run.Renderer.CurrentMediaItem!.SubtitleConfigurations);
        await Wait.Until(() => run.Vm.HasBanner, what: "the banner unit");
        // The ads list fetched behind the check is forgotten (PlayerAdsService keeps it for the process).
        typeof(PlayerAdsService).GetField("_active", BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, null);
        // A page over the run's view model shows the logo mask served in the settings.
        var shown = new MainPage(run.Vm);
        Assert.True(shown.FindByName<Image>("LogoMask") is { IsVisible: true, Source: UriImageSource { Uri.AbsolutePath: "/media/img/logo.png" } });
        // The platform makes the banner's AdView; the stand-in answers no fill, which collapses it.
        var ad = (AdView)shown.GetVisualTreeDescendants().OfType<BannerAdView>().Single().ToHandler(new MauiContext(PlayerApp.Services)).PlatformView!;
        Assert.Equal("ca-app-pub-3940256099942544/6300978111", ad.AdUnitId);
        await Wait.Until(() => ad.Visibility == ViewStates.Gone, what: "the banner load");
    }

    [Fact]
    public async Task P6_ProgressAndLiveHeartbeatReachTheServer()
    {
        var token = await PlayerApp.TokenAsync("Movie", 1, "dev-p6");
        // The block disposes the movie run before the live run starts.
        using (var run = new PlayerRun(PlayerApp.ViewModel()))
        {
            await run.Vm.StartAsync(new TokenPlayRequestDto("m", token, true, 5, "Movie", 1, "dev-p6"));
            await run.UntilReadyAsync();
            run.Vm.Pause();
            // ContinueWith turns a failed request, such as one made before the first save, into
            // null so the wait keeps polling instead of throwing.
            var saved = await Wait.Until(() => Backend.Client.GetFromJsonAsync<WatchProgressDto>("api/progress/Movie/1?deviceId=dev-p6")
                .ContinueWith(t => t.IsCompletedSuccessfully ? t.Result : null).Result, what: "the progress");
            // The saved position equals the start of 5 seconds passed in the request.
            Assert.Equal(5, saved.PositionSeconds);
            var history = PlayerApp.Services.GetRequiredService<LocalWatchHistoryService>();
            // Local history is keyed as type and id joined by a colon.
            await Wait.Until(() => history.GetAsync("Movie:1").Result?.PositionSeconds == 5, what: "the local history");
        }
        var live = await PlayerApp.TokenAsync("Channel", 3, "dev-p6");
        using var liveRun = new PlayerRun(PlayerApp.ViewModel());
        await liveRun.Vm.StartAsync(new TokenPlayRequestDto("l", live, false, 0, "Channel", 3, "dev-p6"));
        await liveRun.UntilReadyAsync();
        // The server's viewer count for channel 3 shows that the live run's heartbeat arrived.
        await Wait.Until(() => Backend.Client.GetStringAsync("api/live/viewers/Channel/3").Result.Contains("\"viewers\":1"), what: "the heartbeat");
    }

    [Fact]
    public async Task P7_AudioOnlyPlaybackOpensTheRadioPage()
    {
        // An mp3 link is audio only, so it opens the radio page instead of the player page.
        Open($"alverexplayer://play?url={Uri.EscapeDataString(Base + "media/quran/radio.mp3")}&title=radio");
        var radio = await PageAsync<RadioPlayerPage>();
        var vm = (PlayerViewModel)radio.BindingContext;
        await Wait.Until(() => vm.IsAudioOnly && vm.IsPlaying, what: "audio playing");
        vm.TogglePlayPauseCommand.Execute(null);
        Assert.False(vm.IsPlaying);
        // Back from the radio page returns to the saved list.
        Call(radio, "OnBackClicked", null, EventArgs.Empty);
        await PageAsync<SavedUrlsPage>();
    }

    [Fact]
    public async Task P8_ReelsSourceAndFailedYouTubeOpenTheReelsPage()
    {
        // The resolver's client runs through ToLocalSite with a loopback address; the test expects
        // this resolve to fail over to the embed path.
        var youTube = new YouTubeLiveStreamResolver(new HttpClient(new ToLocalSite("127.0.0.56")));
        using var run = await PlayerRun.CatalogAsync([PlayerRun.Source("https://www.youtube.com/watch?v=abcdefghijk")], more: youTube);
        string? requested = null;
        run.Vm.YouTubeEmbedRequested += (id, title) => requested = id;
        // The page is created before StartAsync so it is in place when the embed request is
        // raised.
        var page = new MainPage(run.Vm);
        await run.Vm.StartAsync(new TokenPlayRequestDto("t", "tok", true, 0, "Movie", 1, "dev-tests"));
        // Wait.Until hands back the first non-null value, here the id taken from the watch URL.
        Assert.Equal("abcdefghijk", await Wait.Until(() => requested));
        var reels = await PageAsync<ReelsPage>();
        // The reels page loads the embed address with autoplay on.
        Assert.Equal("https://www.youtube.com/embed/abcdefghijk?autoplay=1", ((UrlWebViewSource)reels.FindByName<WebView>("ReelsView").Source).Url);
    }

    [Fact]
    public async Task P9_ActivityRoutesKeysLifecycleAndWindowModes()
    {
        // The signature check blocks on every resume; keys then go to its dialog.
        Assert.True(AlertDialog.LastShown is { IsShowing: true, Cancelable: false } d && d.Message!.Contains("معدّلة"));
        var calls = new List<string>();
        PlayerControlBridge.PauseRequested = () => calls.Add("pause");
        PlayerLifecycleBridge.BackRequested = () => calls.Add("back");
        PlayerLifecycleBridge.PauseRequested = () => calls.Add("background");
        // A key sent through the device lands on the dialog, so none of the bridges fire.
        PlayerApp.Device.SendKeyDownUpSync(Keycode.MediaPause);
        Assert.Empty(calls);
        // Behind the check: the activity's own handlers.
        var activity = PlayerApp.Activity;
        // Player mode forces landscape and keeps the screen on.
        activity.EnterPlayerMode();
        Assert.Equal(Android.Content.PM.ScreenOrientation.Landscape, activity.RequestedOrientation);
        Assert.True(activity.Window!.Flags.HasFlag(WindowManagerFlags.KeepScreenOn));
        // Calling the handlers directly records pause, back and background in that order.
        activity.OnKeyDown(Keycode.MediaPause, new KeyEvent(KeyEventActions.Down, Keycode.MediaPause));
        activity.OnBackPressed();
        PlayerApp.Device.CallActivityOnPause(activity);
        Assert.Equal(["pause", "back", "background"], calls);
        // The activity sets these bridges; the null-forgiving call asserts that they are set.
        PlayerControlBridge.EnterPipRequested!();
        Assert.True(activity.IsInPictureInPictureMode);
        PlayerControlBridge.ShowCastPickerRequested!();
        Assert.Empty(MainActivity.CastButtonRef!.LastChooserRoutes!);
        // Leaving player mode and resuming returns the activity to the state this test started
        // from, with the check's dialog up again.
        activity.ExitPlayerMode();
        PlayerApp.Device.CallActivityOnResume(activity);
    }

    [Fact]
    public async Task P10_ApiChainsCarryKeyAndAreRefusedWhileResolverClientsOnlyTimeOut()
    {
        var factory = PlayerApp.Services.GetRequiredService<IHttpClientFactory>();
        // The resolve service's named client carries the API key and a 15-second timeout.
        var api = factory.CreateClient(nameof(StreamResolveService));
        Assert.Equal(ApiConstants.ApiKeyValue, api.DefaultRequestHeaders.GetValues("X-Api-Key").Single());
        Assert.Equal(TimeSpan.FromSeconds(15), api.Timeout);
        // The same chain is refused with 403 and that reason phrase.
        var refused = await api.GetAsync(Base + "api/settings/general");
        Assert.Equal((HttpStatusCode.Forbidden, "App signature tampered"), (refused.StatusCode, refused.ReasonPhrase));
        // A resolver's named client has only a 10-second timeout and no key, so a local site
        // answers it.
        var site = factory.CreateClient(nameof(AloulaStreamResolver));
        Assert.Equal((TimeSpan.FromSeconds(10), false), (site.Timeout, site.DefaultRequestHeaders.Contains("X-Api-Key")));
        Assert.True((await site.GetAsync("http://127.0.0.11:" + new Uri(Base).Port + "/live/sbc")).IsSuccessStatusCode);
        // With its API chain refused, the ads service yields null.
        Assert.Null(await PlayerApp.Services.GetRequiredService<PlayerAdsService>().GetActiveAdsAsync());
    }
}
