/*
 * Tests the player's rules: fallback between sources, choosing a resolver by host, reading headers
 * from M3U snippets, the start position, local history, quality steps, the update check, the
 * saved-link pages and the two guards. Most tests start the player view model through CatalogAsync
 * or PlayerRun and then read Outcomes, Renderer and StatusMessage. Outcomes holds entries in the
 * form "ready url" or "error url" for what reached the renderer. Each test site is served at its
 * own 127.0.0.x address on the backend's port, so the URL host alone decides which resolver
 * handles a page.
 */
using System.Net;
using AlveRex.Player;
using AlveRex.Player.Services;
using AlveRex.Player.Views;
using AlveRex.Shared;
using AlveRex.Shared.Dtos;
using AlveRex.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using static AlveRex.Tests.Support.PlayerRun;
using AlertDialog = Android.App.AlertDialog;

namespace AlveRex.Tests.Player;

/// <summary>The rules and branches that playback, updates, saved links and the guards rest on.</summary>
[Collection("player")]
public class PlaybackRuleTests
{
    private static readonly string Base = ApiConstants.BaseUrl;
    private static readonly int Port = new Uri(Base).Port;
    private static string Site(int last, string path) => $"http://127.0.0.{last}:{Port}{path}";
    /// <summary>
    /// The fixed start of the status message shown once every source has failed.
    /// </summary>
    private const string AllFailed = "كل المصادر فشلت";

    [Fact]
    public async Task FailedSourcesAreSkippedInOrderAndTheAllFailedMessageCarriesTheEngineError()
    {
        // The resolver's HttpClient sends its requests through ToLocalSite with the address
        // 127.0.0.56.
        var dailymotion = new DailymotionStreamResolver(new HttpClient(new ToLocalSite("127.0.0.56")));
        PlaySourceDto[] failing = [Source("https://www.dailymotion.com/video/x8abc"), Source(Site(21, "/match/404"))];
        // The first two sources fail before reaching the renderer, and only the third reaches the
        // engine, which answers 404.
        using (var run = await CatalogAsync([.. failing, Source(Base + "media/gone/last.m3u8")], more: dailymotion))
        {
            await Wait.Until(() => run.Vm.StatusMessage?.StartsWith(AllFailed));
            Assert.Equal([$"error {Base}media/gone/last.m3u8"], run.Outcomes);
            // When the engine failed last, its error code and message are added to the all-failed
            // text.
            Assert.Equal(AllFailed + " — ERROR_CODE_IO_BAD_HTTP_STATUS: Response code: 404", run.Vm.StatusMessage);
        }
        // With no source reaching the engine, there are no outcomes and the message ends with the
        // generic retry suffix.
        using var noEngine = await CatalogAsync(failing, more: dailymotion);
        await Wait.Until(() => noEngine.Vm.StatusMessage?.StartsWith(AllFailed));
        Assert.Equal(AllFailed + "، حاول مرة أخرى لاحقًا", noEngine.Vm.StatusMessage);
        Assert.Empty(noEngine.Outcomes);
    }

    [Theory]
    [InlineData("#EXTM3U\n#EXTINF:-1,ch\n#EXTVLCOPT:http-user-agent=M3U/1\n#EXTVLCOPT:http-referrer=http://ref.example/\n{0}")]
    [InlineData("{0}|User-Agent=M3U%2F1&Referer=http://ref.example/")]
    public async Task M3uSnippetPlaysItsUrlWithItsHeaders(string snippet)
    {
        using var run = new PlayerRun(PlayerApp.ViewModel());
        await run.Vm.StartAsync("m3u", string.Format(snippet, Base + "media/vod/m3u.m3u8"));
        await run.UntilReadyAsync();
        // The .m3u8 URL is played with the HLS MIME type.
        Assert.Equal(("M3U/1", "http://ref.example/", "application/x-mpegURL"),
            (run.Renderer.RequestHeaders["User-Agent"], run.Renderer.RequestHeaders["Referer"], run.Renderer.CurrentMediaItem!.MimeType));
    }

    [Fact]
    public async Task AlkassChannelWithAnEmptyAnswerStopsAsUnavailable()
    {
        var alkass = new AlkassService(new HttpClient(new ToLocalSite("127.0.0.56")));
        // An empty answer for the channel stops playback at once; the second source is never tried
        // and nothing is loaded.
        using var run = await CatalogAsync([Source("alkass://5"), Source(Base + "media/vod/next.m3u8")], more: alkass);
        Assert.Equal("القناة غير متاحة حالياً", run.Vm.StatusMessage);
        Assert.Null(run.Renderer.CurrentMediaItem);
    }

    [Theory]
    [InlineData(true, false, 3000)]  // first source: the requested start
    [InlineData(true, true, 3000)]   // next source: the position kept when the first failed
    [InlineData(false, false, 0)]    // not seekable: from the start
    public async Task StartPosition(bool seekable, bool firstFails, long expectedMs)
    {
        var good = Source(Base + "media/vod/start.m3u8");
        // The requested start is 3 seconds, which the renderer should receive as 3000 ms.
        using var run = await CatalogAsync(firstFails ? [Source(Base + "media/gone/start.m3u8"), good] : [good], seekable, start: 3);
        Assert.Equal("ready " + good.StreamUrl, await run.UntilReadyAsync());
        Assert.Equal(expectedMs, run.Renderer.RequestedStartPositionMs);
    }

    [Fact]
    public async Task StartingAnotherItemKeepsTheFirstItemsLocalHistoryEntry()
    {
        using var run = new PlayerRun(PlayerApp.ViewModel());
        // Both requests use the same device, with tokens issued for Episode 1 and Episode 2.
        await run.Vm.StartAsync(new TokenPlayRequestDto("1", await PlayerApp.TokenAsync("Episode", 1, "dev-switch"), true, 3, "Episode", 1, "dev-switch"));
        await run.UntilReadyAsync();
        var first = run.Vm.Title;
        await run.Vm.StartAsync(new TokenPlayRequestDto("2", await PlayerApp.TokenAsync("Episode", 2, "dev-switch"), true, 0, "Episode", 2, "dev-switch"));
        var history = PlayerApp.Services.GetRequiredService<LocalWatchHistoryService>();
        // Starting the second item must still save the first item's entry under "Episode:1" with
        // its title.
        Assert.Equal(first, (await Wait.Until(() => history.GetAsync("Episode:1").Result, what: "the first item's entry")).Title);
    }

    [Fact]
    public async Task YasirAlternatesAreInsertedRightAfterTheCurrentSource()
    {
        var yasir = new YasirTvStreamResolver(new HttpClient(new ToLocalSite("127.0.0.57")));
        // The resolved page yields three alternates, which are inserted right after the current
        // source and ahead of after.m3u8.
        using var run = await CatalogAsync([Source("https://yasirtv.com/channel/y1"), Source(Base + "media/vod/after.m3u8")], more: yasir);
        await run.UntilReadyAsync();
        Assert.Equal([Site(57, "/media/yasir-1.m3u8"), Site(57, "/media/yasir-2.m3u8"), Site(57, "/media/yasir-3.m3u8"), Base + "media/vod/after.m3u8"],
            run.Vm.Sources.Select(s => s.StreamUrl));
        Assert.Equal(["Yasir 2", "Yasir 3"], run.Vm.SourceItems.Skip(1).Take(2).Select(i => i.Name));
        // The resolver's User-Agent is passed on to the renderer.
        Assert.Equal("YasirTV/1.0", run.Renderer.RequestHeaders["User-Agent"]);
    }

    [Fact]
    public async Task ForaFileStartsOnTheLastVariantInAutoAndStepsDownWhenItFails()
    {
        var labels = new List<string>();
        using var run = new PlayerRun(PlayerApp.ViewModel());
        // Every non-empty quality label is recorded in order, so the step down is visible.
        run.Vm.PropertyChanged += (_, e) => { if (e.PropertyName == "CurrentQualityLabel" && run.Vm.CurrentQualityLabel.Length > 0) labels.Add(run.Vm.CurrentQualityLabel); };
        // The source lists labelled variants as [label]url, separated by commas. Auto starts on
        // the last one (720p), whose file is missing.
        await run.Vm.StartAsync("ff", $"[360p]{Site(19, "/media/ff-360.mp4")},[720p]{Site(19, "/media/missing-720.mp4")}");
        Assert.Equal("ready " + Site(19, "/media/ff-360.mp4"), await run.UntilReadyAsync());
        Assert.Equal(["error " + Site(19, "/media/missing-720.mp4")], run.Outcomes.Take(1));
        Assert.Equal(["Auto", "360p", "720p"], run.Vm.QualityOptions);
        // The label moves from 720p to 360p after the first variant fails.
        Assert.Equal(["Auto (720p)", "Auto (360p)"], labels);
    }

    /// <summary>Each resolver's page on its site host, played from a catalog source; on another host it is not resolved.</summary>
    [Fact]
    public async Task EachResolverTurnsItsSitePageIntoPlayableMedia()
    {
        (int Host, string Page, string Media)[] rows =
        [
            (11, "/live/sbc", "aloula.m3u8"), (12, "/e/voe1", "voe.m3u8"), (13, "/fr/al-aoula", "snrt.m3u8"), (14, "/movie/7/film", "akwam-"),
            (15, "/match/3", "btolat.m3u8"), (16, "/ch/1", "man1ted.m3u8"), (17, "/channel/9", "wide.m3u8"), (18, "/video/5", "myelitep.mp4"),
            (19, "/abc123", "forafile-720.mp4"), (20, "/api/channel/77", "yacine.m3u8"), (21, "/match/12", "foot-1.m3u8"),
            (22, "/watch/film-1", "cimalight.mp4"), (23, "/v/ep1", "epi-"), (24, "/watch.php?id=1", "gom.m3u8"), (25, "/episode/1", "drama.m3u8"),
            (26, "/watch/film", "egydead.m3u8"), (28, "/e/s1", "embedseek.m3u8"), (29, "/e/fm1", "filemoon.m3u8"), (30, "/match/4", "gosport-1.m3u8"),
            (31, "/live/bein1", "govid.m3u8"), (32, "/match/8", "hyper.m3u8"), (33, "/e/dd1", "known"), (34, "/albaplayer/match", "koraplus.m3u8"),
            (35, "/live/1", "lockpop.m3u8"), (36, "/embed-mu1.html", "mp4upload.mp4"), (37, "/channel/1", "gozo.m3u8"), (38, "/embed/p1", "packed.m3u8"),
            (39, "/channel/news", "parsa.m3u8"), (40, "/watch/pm1", "playmate.m3u8"), (41, "/channel/q1", "qanwat.m3u8"), (42, "/watch/f1", "qfilm.mp4"),
            (43, "/live/1", "quota.m3u8"), (44, "/e/sf1", "savefiles.mp4"), (45, "/e/va1", "vidaraa.m3u8"), (46, "/embed-vm1.html", "vidmoly.m3u8"),
            (47, "/watch/w1", "wecima.m3u8"), (48, "/channel/1", "worlds.m3u8"), (49, "/live/1", "wristpray.m3u8"), (50, "/film/1", "aflaam-1080.mp4"),
            (51, "/film/1", "aflam4you.m3u8"), (52, "/watch/1", "alooy.m3u8"), (53, "/api/v1/channels/player/?name=x", "cdnlive.m3u8"),
            (54, "/live/verify", "generaltv.m3u8"), (55, "/files/clip.mp4.html", "direct.mp4"),
        ];
        // Failures are collected so that one run reports every broken row.
        var failures = new List<string>();
        foreach (var (host, page, media) in rows)
        {
            using var run = await CatalogAsync([Source(Site(host, page))]);
            // The wait ends with the first outcome, or with "failed" once the all-failed message
            // appears.
            var outcome = await Wait.Until(() => run.Outcomes.FirstOrDefault() ?? (run.Vm.StatusMessage?.StartsWith(AllFailed) == true ? "failed" : null));
            if (!outcome.StartsWith("ready " + Site(host, "/media/" + media))) failures.Add($"{host}{page}: {outcome} {run.Vm.StatusMessage}");
            // The same path on host 99 must not be resolved and must be played as given, which
            // fails.
            using var elsewhere = await CatalogAsync([Source(Site(99, page))]);
            if (await Wait.Until(() => elsewhere.Outcomes.FirstOrDefault()) != "error " + Site(99, page)) failures.Add($"{host}{page} resolved on another host");
        }
        Assert.Empty(failures);
    }

    [Fact]
    public async Task LinksOfOtherPagesGoThroughTheIframeAndGenericResolvers()
    {
        // Pages on host 56 that no site resolver claims go through the generic resolver, or
        // through the iframe resolver for the framed page.
        foreach (var (page, media) in new[] { ("/live/page", "generic.m3u8"), ("/framed", "iframe.m3u8") })
        {
            using var run = new PlayerRun(PlayerApp.ViewModel());
            await run.Vm.StartAsync("web", Site(56, page));
            Assert.Equal("ready " + Site(56, "/media/" + media), await run.UntilReadyAsync());
        }
    }

    [Theory]
    [InlineData(5, true, "https://alverex.example/p.apk", true, "forced")]
    [InlineData(5, true, "https://alverex.example/p.apk", false, "banner")]
    [InlineData(1, true, "https://alverex.example/p.apk", false, "none")]  // same version code as installed
    [InlineData(5, false, "https://alverex.example/p.apk", false, "none")] // updates off
    [InlineData(5, true, "", false, "none")]                              // no link
    public void UpdateCheck(int code, bool enabled, string link, bool forced, string expected)
    {
        var info = new PlayerUpdateService().CheckForUpdate(new GeneralSettingsDto
            { PlayerLatestVersionCode = code, PlayerUpdateEnabled = enabled, PlayerUpdateUrl = link, PlayerUpdateIsForced = forced });
        // A null result means no update. Otherwise the result is forced or shown as a banner.
        Assert.Equal(expected, info is null ? "none" : info.IsForced ? "forced" : "banner");
    }

    [Fact]
    public async Task SavedLinksRejectBadUrlsAndDeleteFromListAndStore()
    {
        var store = PlayerApp.Services.GetRequiredService<SavedUrlsStore>();
        var add = ActivatorUtilities.CreateInstance<AddUrlPage>(PlayerApp.Services);
        // An ftp address must be rejected.
        add.FindByName<Entry>("UrlEntry").Text = "ftp://bad.example/x";
        var before = (await store.LoadAsync()).Count;
        PlayerJobTests.Call(add, "OnSaveClicked", null, EventArgs.Empty);
        // The error label is shown and the store keeps its earlier count.
        Assert.Equal(("الرابط غير صالح", before), (add.FindByName<Label>("ErrorLabel").Text, (await store.LoadAsync()).Count));

        var entry = await store.AddAsync("للحذف", Base + "media/vod/del.m3u8", null);
        var list = ActivatorUtilities.CreateInstance<SavedUrlsPage>(PlayerApp.Services);
        PlayerJobTests.Appear(list);
        var rows = (System.Collections.ObjectModel.ObservableCollection<SavedStreamEntry>)list.FindByName<CollectionView>("EntriesList").ItemsSource;
        await Wait.Until(() => rows.Any(r => r.Id == entry.Id));
        // The delete handler reads the entry to remove from the sender's BindingContext.
        PlayerJobTests.Call(list, "OnDeleteClicked", new Label { BindingContext = rows.First(r => r.Id == entry.Id) }, EventArgs.Empty);
        // The row leaves the list at once, and the check after it waits for the store to drop the
        // entry too.
        Assert.DoesNotContain(rows, r => r.Id == entry.Id);
        await Wait.Until(() => store.LoadAsync().Result.All(r => r.Id != entry.Id));
    }

    [Fact]
    public async Task GuardsBlockApiCallsAndShowTheirBlockingDialogs()
    {
        var api = PlayerApp.Services.GetRequiredService<IHttpClientFactory>().CreateClient(nameof(PlayerGeneralSettingsService));
        // The signature guard reports tampering in this host, and the named client's request is
        // then blocked with that reason.
        Assert.True(AppSignatureGuard.IsTampered());
        Assert.Equal("App signature tampered", (await api.GetAsync(Base + "api/settings/general")).ReasonPhrase);
        _ = HttpClient.DefaultProxy; // read before the variable is set, so later clients are not proxied
        var shown = new List<string>();
        void Record(AlertDialog d) => shown.Add(d.Message!);
        AlertDialog.AnyShown += Record;
        // A proxy set in the environment makes the capture guard report capture.
        Environment.SetEnvironmentVariable("HTTPS_PROXY", "http://127.0.0.1:8888");
        try
        {
            Assert.True(new NetworkCaptureGuard().IsNetworkBeingCaptured());
            var blocked = await api.GetAsync(Base + "api/settings/general");
            // With capture detected, requests are refused with 403 and their own reason phrase.
            Assert.Equal((HttpStatusCode.Forbidden, "Network capture detected"), (blocked.StatusCode, blocked.ReasonPhrase));
            // Pausing and resuming the activity shows the blocking dialogs for both guards.
            PlayerApp.Device.CallActivityOnPause(PlayerApp.Activity);
            PlayerApp.Device.CallActivityOnResume(PlayerApp.Activity);
            Assert.Contains(shown, m => m.Contains("Network Capture"));
            Assert.Contains(shown, m => m.Contains("معدّلة"));
        }
        finally
        {
            // The proxy variable and the dialog hook are reset even when an assertion fails, so
            // later tests are unaffected.
            Environment.SetEnvironmentVariable("HTTPS_PROXY", null);
            AlertDialog.AnyShown -= Record;
        }
    }
}
