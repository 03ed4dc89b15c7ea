/*
 * Tests the catalog screens' view models inside a headless host. Each test gets its view model
 * from the app's container (Get, With). Some swap in a service built on Down, an unreachable
 * backend, to follow failure branches. The test then drives properties and commands and checks the
 * items, flags, the dialogs that HeadlessHost records, the shell's current page, device
 * preferences and what the test backend stored. Every test runs Use from its constructor, and the
 * shared "catalog" collection keeps xUnit from running them in parallel, since they share one
 * shell, preferences store and backend.
 */
using System.Net.Http.Json;
using AlveRex.Catalog;
using AlveRex.Catalog.Services;
using AlveRex.Catalog.ViewModels;
using AlveRex.MauiHost;
using AlveRex.Shared.Dtos;
using AlveRex.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using static AlveRex.Tests.Catalog.CatalogJobTests;
using static AlveRex.Tests.Support.CatalogApp;

namespace AlveRex.Tests.Catalog;

/// <summary>The rules and branches the catalog jobs rest on, grouped by the screen that owns them.</summary>
[Collection("catalog")]
public class CatalogRuleTests
{
    public CatalogRuleTests() => Use();

    /// <summary>
    /// ActivatorUtilities fills constructor parameters from the given objects first and the rest
    /// from Services, so a test can replace one dependency, such as an ApiService on Down, and keep
    /// every other service real.
    /// </summary>
    private static T With<T>(params object[] services) => ActivatorUtilities.CreateInstance<T>(Services, services);

    [Fact]
    public async Task Section_FilterTrimsAndIgnoresCaseAndTellsNoResultsFromAnEmptySection()
    {
        var vm = await SectionAsync("القنوات المباشرة");
        // Leading and trailing spaces plus lower case must still match one title of the section's
        // three.
        vm.SearchQuery = "  news ";
        Assert.Equal(["AlveRex News"], vm.Items.Select(i => i.Title));
        vm.SearchQuery = "zzz";
        // A query with no matches in a non-empty section sets HasNoSearchResults, not HasNothing,
        // so the screen can show the right empty message.
        Assert.Equal((0, true, false), (vm.Items.Count, vm.HasNoSearchResults, vm.HasNothing));
        vm.ClearSearchCommand.Execute(null);
        Assert.Equal((3, false), (vm.Items.Count, vm.HasNoSearchResults));
    }

    [Fact]
    public async Task Section_LockedCategoryOpensOnlyWithTheServersPasswordAndAsksOnce()
    {
        var vm = await SectionAsync("الأقسام");
        var locked = vm.Items.Single(i => i.IsLocked);
        // The prompts answer in turn with a wrong password, a cancel (null) and the server's
        // password; any other dialog takes its first button.
        var answers = new Queue<string?>(["1111", null, "2468"]);
        HeadlessHost.Answer = (kind, _, _, buttons) => kind == "prompt" ? answers.Dequeue() : buttons[0];
        await vm.OpenItemCommand.ExecuteAsync(locked);
        Assert.Contains(HeadlessHost.Dialogs, d => d.Contains("كلمة السر غير صحيحة"));
        // The cancelled prompt leaves the shell on the section page.
        await vm.OpenItemCommand.ExecuteAsync(locked);
        Assert.IsType<SectionItemsPage>(CatalogApp.Shell.CurrentPage);
        // The third open gets the right password and reaches the category page.
        await vm.OpenItemCommand.ExecuteAsync(locked);
        await PageAsync<CategoryPage>();
        await CatalogApp.Shell.GoToAsync("..");
        // The category was already unlocked, so no prompt is shown; a fourth prompt would throw on
        // the empty queue, and the final check confirms exactly three were used.
        await vm.OpenItemCommand.ExecuteAsync(locked);
        await PageAsync<CategoryPage>();
        Assert.Empty(answers);
    }

    [Fact]
    public async Task Section_ChannelUnderMaintenanceShowsNoticeInsteadOfPlaying()
    {
        var vm = await SectionAsync("القنوات المباشرة");
        // The counts are read before opening, so the checks below look only at what this open
        // adds.
        var (opened, shown) = (HeadlessHost.Launcher.Opened.Count, HeadlessHost.Dialogs.Count);
        await vm.OpenItemCommand.ExecuteAsync(vm.Items.Single(i => i.IsUnderMaintenance));
        Assert.Contains("تحت الصيانة", HeadlessHost.Dialogs.Skip(shown).Single());
        // An unchanged launcher count shows that nothing was played.
        Assert.Equal(opened, HeadlessHost.Launcher.Opened.Count);
    }

    [Fact]
    public async Task Section_ChannelReportReachesServerAndFailedRefreshKeepsItems()
    {
        await SectionAsync("القنوات المباشرة");
        // This view model uses failing services and is filled with LoadFromPending after the
        // section was opened in the app.
        var vm = With<SectionItemsViewModel>(new ApiService(Down), new ReportService(Down));
        vm.LoadFromPending();
        await vm.RefreshCommand.ExecuteAsync(null);
        // The failed refresh keeps all three items and clears both busy flags rather than leaving
        // a spinner.
        Assert.Equal((3, false, false), (vm.Items.Count, vm.IsRefreshing, vm.IsBusy));
        await vm.ReportIssueCommand.ExecuteAsync(vm.Items[0]);
        Assert.Contains("تعذّر إرسال البلاغ", HeadlessHost.Dialogs[^1]);
        // The view model bound to the shell's current page has the real services, so its report
        // reaches the backend, which then lists the channel id.
        var app = (SectionItemsViewModel)CatalogApp.Shell.CurrentPage.BindingContext;
        await app.ReportIssueCommand.ExecuteAsync(app.Items[0]);
        Assert.Contains("شكرًا، اتبعت البلاغ", HeadlessHost.Dialogs[^1]);
        Assert.Contains("\"channelId\":1", await Backend.Client.GetStringAsync("api/reports"));
    }

    [Fact]
    public async Task Search_DebouncesTypingAndKeepsCachedResultsWhenServerIsDown()
    {
        var requests = new List<string>();
        // Counting records each request before passing it on to the real backend.
        var vm = With<SearchViewModel>(new SearchService(new HttpClient(new Counting(requests)) { BaseAddress = Backend.Client.BaseAddress }));
        // Three quick assignments: the debounce lets only the last query reach the server.
        foreach (var typed in new[] { "A", "Al", "AlveRex" }) vm.QueryText = typed;
        await Wait.Until(() => vm.Results.Count == 3 && !vm.IsSearching, what: "the results");
        Assert.Equal(["/api/search?q=AlveRex"], requests);
        // The result is cached on the device under a key built from the lower-cased query.
        await Wait.Until(() => Get<ApiCacheService>().GetAsync<SearchResultDto>("search_alverex").Result, what: "the device cache");

        var offline = With<SearchViewModel>(new SearchService(Down));
        // The padded, lower-cased query maps to the same cache key, so the cached three results
        // appear even though the server cannot be reached.
        offline.QueryText = " alverex ";
        await Wait.Until(() => !offline.IsSearching && offline.Results.Count == 3, what: "the cached results");
    }

    [Fact]
    public async Task Search_StaleSearchDoesNotOverwriteNewerResults()
    {
        var release = new TaskCompletionSource();
        // The Sports search is held until release completes.
        var vm = With<SearchViewModel>(new SearchService(Held("q=Sports", release.Task)));
        vm.QueryText = "Sports";
        // The pause outlasts the debounce, so the Sports request is really in flight before the
        // query changes.
        await Task.Delay(500);
        vm.QueryText = "الأهلي";
        await Wait.Until(() => vm.Results.Count == 1 && !vm.IsSearching, what: "the newer results");
        // The stale Sports response arrives only after the newer results are shown, and the short
        // wait gives it time to land.
        release.SetResult();
        await Task.Delay(100);
        Assert.Equal("الأهلي × الزمالك", Assert.Single(vm.Results).Title);
    }

    [Fact]
    public async Task Series_WatchedThresholdRemainingMinutesAndSeasonKeptOnRefresh()
    {
        // Seeded progress in seconds: episode 1 at 2160 of 2400 (90%), episode 2 at 600 of 1200
        // (50%), episode 4 at 40 of 2400.
        foreach (var (id, at, of) in new[] { (1, 2160, 2400), (2, 600, 1200), (4, 40, 2400) })
            await Backend.Client.PutAsJsonAsync($"api/progress/Episode/{id}?deviceId={DeviceIdProvider.Current}", new WatchProgressUpsertDto(at, of));
        var vm = Get<SeriesDetailViewModel>();
        vm.SeriesId = 1;
        await vm.LoadAsync();
        var (first, second) = (vm.Episodes[0], vm.Episodes[1]);
        // At 90%, episode 1 counts as watched with no progress bar, and its label shows the full
        // 2400 s as 40 minutes. Episode 2 lasts 1200 s (20 minutes), and its label shows (1200 −
        // 600) / 60 = 10 minutes remaining.
        Assert.Equal((true, 0d, "40 د"), (first.IsWatched, first.ProgressFraction, first.MetaLabel));
        Assert.Equal((false, 20, "10 د متبقية"), (second.IsWatched, second.DurationMinutes, second.MetaLabel));
        vm.SelectSeasonCommand.Execute(vm.Seasons[1]);
        // Reloading after choosing season 2 keeps that season instead of falling back to the
        // first.
        await vm.LoadAsync();
        Assert.Equal((2, 4, true), (vm.SelectedSeasonNumber, vm.Episodes[0].Id, vm.Seasons[1].IsSelected));
        // Episode 4's 40 s of 2400 is not shown as progress.
        Assert.False(vm.Episodes[0].HasProgress);
    }

    [Fact]
    public async Task Ranking_StaleLoadNeitherWritesRowsNorClearsTheNewerBusyState()
    {
        var release = new TaskCompletionSource();
        var vm = new PlayerRankingViewModel(new ApiService(Held("player-rankings/", release.Task))) { GroupId = 1 };
        // The first load for group 1 is held; changing GroupId and loading again makes that first
        // load stale.
        var stale = vm.LoadCommand.ExecuteAsync(null);
        vm.GroupId = 2;
        var newer = vm.LoadCommand.ExecuteAsync(null);
        await stale;
        // The stale load has finished, but IsBusy now belongs to the newer load and must stay set.
        Assert.True(vm.IsBusy);
        release.SetResult();
        await newer;
        // Only the newer load's single row and group title are kept, and it clears busy and error.
        Assert.Equal(("إمام عاشور", "صناع الأهداف", false, false), (Assert.Single(vm.Rows).PlayerName, vm.GroupTitle, vm.IsBusy, vm.HasError));
    }

    [Fact]
    public async Task Quran_FiltersRecitersAndListsOnlyThePrimaryMoshafsSurahs()
    {
        var reciters = Get<QuranRecitersViewModel>();
        await reciters.LoadCommand.ExecuteAsync(null);
        // The name filter leaves one reciter.
        reciters.SearchQuery = "الحصري";
        var page = CatalogApp.Shell.CurrentPage;
        await reciters.OpenCommand.ExecuteAsync(Assert.Single(reciters.Reciters));
        // Opening that reciter leaves the shell on the same page.
        Assert.Same(page, CatalogApp.Shell.CurrentPage);

        reciters.SearchQuery = "";
        var surahs = Get<QuranSurahsViewModel>();
        surahs.SetReciter(reciters.Reciters[0]);
        await surahs.LoadCommand.ExecuteAsync(null);
        // Clearing the filter restores the list, and the first reciter's surahs come out as ids 1
        // to 4.
        Assert.Equal([1, 2, 3, 4], surahs.Surahs.Select(s => s.Id));
        surahs.SearchQuery = "البقرة";
        Assert.Equal(2, Assert.Single(surahs.Surahs).Id);
    }

    [Fact]
    public async Task Social_StreamWithoutM3u8OpensItsPageThenItsUrlThenItsId()
    {
        var vm = Get<SocialStreamsViewModel>();
        await vm.LoadAsync();
        // LaunchAsync runs the open command and returns the launched parameters as a dictionary.
        async Task<Dictionary<string, string>> Open(int id) => await LaunchAsync(() => vm.OpenStreamCommand.ExecuteAsync(vm.Streams.Single(s => s.Id == id)));
        Assert.Equal("https://www.twitch.tv/gamerx", (await Open(2))["url"]);
        Assert.Equal("https://www.youtube.com/watch?v=alverex003", (await Open(3))["url"]);
        var byId = await Open(4);
        // A stream with neither a page nor a URL opens by its id, with type SocialStream and
        // seeking off ("0").
        Assert.Equal(("SocialStream", "4", "0"), (byId["type"], byId["id"], byId["seekable"]));
    }

    [Fact]
    public void Notifications_LoadingWritesNothingBackAndMasterSwitchGatesMatches()
    {
        string[] keys = ["notif_all", "notif_general", "notif_match_mode", "notif_match_start", "notif_match_end"];
        // Removing the keys first means the check below sees only what opening the page writes.
        foreach (var k in keys) Preferences.Default.Remove(k);
        var vm = (NotificationSettingsViewModel)Get<NotificationSettingsPage>().BindingContext;
        Assert.DoesNotContain(keys, k => Preferences.Default.ContainsKey(k));
        Assert.True(vm.IsMatchSectionEnabled);
        vm.AllEnabled = false;
        // Turning the master switch off disables the match section and stores false, so the
        // default of true no longer applies.
        Assert.Equal((false, false), (vm.IsMatchSectionEnabled, Preferences.Default.Get("notif_all", true)));
        // Switched back on so later tests start with notifications enabled.
        vm.AllEnabled = true;
    }

    [Fact]
    public async Task Maintenance_RetryShowsDefaultTextForBlankMessageAndKeepsWallFromLastKnownSettings()
    {
        // The finally block turns maintenance off even when an assertion fails, because later
        // tests share the backend.
        try
        {
            // A whitespace-only message counts as blank, so retry shows the default maintenance
            // text.
            await MaintenanceAsync(true, " ");
            var wall = new MaintenancePage(Get<GeneralSettingsService>(), Services, "قديمة");
            var label = wall.FindByName<Label>("MessageLabel");
            Call(wall, "OnRetryClicked", null, EventArgs.Empty);
            await Wait.Until(() => label.Text.StartsWith("التطبيق تحت الصيانة"), what: "the default text");
            // The server now reports no maintenance, but the next page's settings service is on
            // Down, so its retry cannot see the change.
            await MaintenanceAsync(false, "");
            var shell = CatalogApp.Window.Page;
            var offline = new MaintenancePage(new GeneralSettingsService(Down), Services, "قديمة");
            Call(offline, "OnRetryClicked", null, EventArgs.Empty);
            await Wait.Until(() => offline.FindByName<Label>("MessageLabel").Text.StartsWith("التطبيق تحت الصيانة"), what: "the cached wall");
            // The wall stays up from the last known settings, and the window keeps its page
            // instead of returning to the shell.
            Assert.Same(shell, CatalogApp.Window.Page);
        }
        finally { await MaintenanceAsync(false, ""); }
    }

    /// <summary>
    /// A handler that records the decoded path and query of every request, then sends it on
    /// unchanged.
    /// </summary>
    private sealed class Counting(List<string> requests) : DelegatingHandler(new HttpClientHandler())
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            // The lock guards the shared list against concurrent sends. Unescaping lets the test
            // compare the query as plain text.
            lock (requests) requests.Add(Uri.UnescapeDataString(request.RequestUri!.PathAndQuery));
            return base.SendAsync(request, ct);
        }
    }
}
