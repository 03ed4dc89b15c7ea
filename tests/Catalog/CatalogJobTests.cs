/*
 * Drives each catalog job from start to finish. Each test reaches a page through a Shell route or
 * a view-model command, waits for its view model to load from the backend, then checks its values,
 * the visible text, or the link handed to the external player. HomeAsync and SectionAsync give
 * later tests a loaded home page and a handed-on section page. Text flattens a page through
 * PageText so text checks can search it. All tests share one xUnit collection, so they run one
 * after another, and C1 restores the shared window it replaces.
 */
using System.Net.Http.Json;
using AlveRex.Catalog;
using AlveRex.Catalog.Controls;
using AlveRex.Catalog.Pages;
using AlveRex.Catalog.Services;
using AlveRex.Catalog.ViewModels;
using AlveRex.MauiHost;
using AlveRex.Shared.Dtos;
using AlveRex.Tests.Support;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using static AlveRex.Tests.Support.CatalogApp;

namespace AlveRex.Tests.Catalog;

/// <summary>One test a job (C1–C16), each through the catalog as MauiProgram starts it, against the backend.</summary>
[Collection("catalog")]
public class CatalogJobTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so Use runs before each test and not once per
    /// class.
    /// </summary>
    public CatalogJobTests() => Use();

    internal static async Task<MainViewModel> HomeAsync()
    {
        // The Sections.Count wait matters because callers index or call First on Sections straight
        // away, and First throws on an empty list.
        var vm = (MainViewModel)(await GoAsync<MainPage>("//home")).BindingContext;
        await Wait.Until(() => vm is { IsBusy: false, Sections.Count: > 0 }, what: "the home sections");
        return vm;
    }

    /// <summary>The home section with the given title handed on to the section items page, as tapping its title does.</summary>
    internal static async Task<SectionItemsViewModel> SectionAsync(string title)
    {
        // A section view model, not a product, goes to ItemTappedCommand. That is how a tap on a
        // section title reaches the section items page. An unknown title makes First throw before
        // any navigation happens.
        var home = await HomeAsync();
        await home.ItemTappedCommand.ExecuteAsync(home.Sections.First(s => s.Title == title));
        return (SectionItemsViewModel)(await PageAsync<SectionItemsPage>()).BindingContext;
    }

    /// <summary>
    /// Joining PageText's lines lets Assert.Contains find text anywhere on the page, including list
    /// rows realised from their templates.
    /// </summary>
    internal static string Text(Page page) => string.Join("\n", PageText.Describe(page));

    /// <summary>A view's platform side, on which a list takes its scroll requests.</summary>
    private sealed class Screen() : Microsoft.Maui.Handlers.ViewHandler<IView, object>(Microsoft.Maui.Handlers.ViewHandler.ViewMapper)
    {
        /// <summary>
        /// Nothing is drawn, so a bare object is enough as the platform view. The list only needs a
        /// handler to take scroll requests.
        /// </summary>
        protected override object CreatePlatformView() => new();
    }

    /// <summary>
    /// Builds a fresh app with maintenance on, checks that the wall shows the server's message,
    /// then turns maintenance off so Retry can reach the shell.
    /// </summary>
    [Fact]
    public async Task C1_MaintenanceWallShowsServerMessageAndRetryOpensShell()
    {
        // The finally block clears maintenance and reattaches the shared window even when an
        // assert fails. Without it, the later tests in the collection would start on the wall or
        // on the wrong window.
        try
        {
            await MaintenanceAsync(true, "صيانة مجدولة");
            var window = HeadlessHost.Open(MauiProgram.CreateMauiApp());
            // After this, anything that reads Application.Current during the test reaches this new
            // app rather than the shared one.
            Application.Current = (Application)window.Parent;
            var wall = await Wait.Until(() => window.Page as MaintenancePage, what: "the wall");
            Assert.Equal("صيانة مجدولة", wall.FindByName<Label>("MessageLabel").Text);
            // Maintenance is cleared before Retry is invoked, so the retry finds the server open
            // and swaps the window's page for AppShell.
            await MaintenanceAsync(false, "");
            Call(wall, "OnRetryClicked", null, EventArgs.Empty);
            await Wait.Until(() => window.Page is AppShell, what: "the shell");
        }
        finally
        {
            await MaintenanceAsync(false, "");
            HeadlessHost.Attach(CatalogApp.Window, Services);
            Use();
        }
    }

    [Fact]
    public async Task C2_HomeShowsProductAndVideoSectionsScrollsSearchesAndOpensItems()
    {
        var home = await HomeAsync();
        // Assert.IsType checks the exact type, so these also fail if the sections come back as
        // subclasses.
        var channels = Assert.IsType<ProductSectionViewModel>(home.Sections.First(s => s.Title == "القنوات المباشرة"));
        Assert.IsType<OtherProductSectionViewModel>(home.Sections.First(s => s.Title == "ملخصات"));
        var rows = Find<CollectionView>(CatalogApp.Shell.CurrentPage)!;
        // Realises the channels row the way the home list would, through its template selector,
        // and binds it so its inner horizontal list can be found.
        var row = (View)((DataTemplateSelector)rows.ItemTemplate).SelectTemplate(channels, rows).CreateContent();
        row.BindingContext = channels;
        var scrolled = new List<int>();
        var list = Find<CollectionView>(row)!;
        list.Handler = new Screen();
        list.ScrollToRequested += (_, e) => scrolled.Add(e.Index);
        // Starting at index 0, Next asks for 1 and Previous asks for 0. The second Previous,
        // already at 0, raises no request, which leaves exactly [1, 0].
        channels.ScrollToNextCommand.Execute(null);
        channels.ScrollToPreviousCommand.Execute(null);
        channels.ScrollToPreviousCommand.Execute(null);
        Assert.Equal([1, 0], scrolled);

        var field = Find<Entry>(CatalogApp.Shell.CurrentPage.FindByName<SearchControl>("SearchField"))!;
        field.Text = "News";
        ((IEntry)field).Completed();
        var search = (SearchViewModel)(await PageAsync<SearchPage>()).BindingContext;
        await Wait.Until(() => search.QueryText == "News", what: "the query");

        // Home is fetched again because the search left it; the series is then opened by passing a
        // product rather than a section to the same command.
        home = await HomeAsync();
        var series = (ProductSectionViewModel)home.Sections.First(s => s.Title == "مسلسلات");
        await home.ItemTappedCommand.ExecuteAsync(series.Products[0]);
        var page = await PageAsync<SeriesDetailPage>();
        await Wait.Until(() => ((SeriesDetailViewModel)page.BindingContext).SeriesTitle == "حكايات الحارة", what: "the series");
    }

    [Fact]
    public async Task C3_SectionItemsShowTheHandedSectionAndPlayAChannel()
    {
        var section = await SectionAsync("القنوات المباشرة");
        Assert.Equal("القنوات المباشرة", section.Title);
        Assert.Equal(["AlveRex Sports 1", "AlveRex Sports 2", "AlveRex News"], section.Items.Select(i => i.Title));
        // Items[2] is the news channel. A live channel is sent with seekable 0 and start 0.
        var link = await LaunchAsync(() => section.OpenItemCommand.ExecuteAsync(section.Items[2]));
        Assert.Equal(("Channel", "3", "0", "0", "AlveRex News"), (link["type"], link["id"], link["seekable"], link["start"], link["title"]));
    }

    [Fact]
    public async Task C4_CategoryListsItsChannels()
    {
        // The Arabic title is escaped for the route. The assert on vm.Title proves it arrives
        // decoded.
        var page = await GoAsync<CategoryPage>("CategoryPage?id=1&title=" + Uri.EscapeDataString("قنوات رياضية"));
        var vm = (CategoryViewModel)page.BindingContext;
        await Wait.Until(() => vm.Items.Count == 3, what: "the channels");
        Assert.Equal(("قنوات رياضية", "AlveRex Sports 2"), (vm.Title, vm.Items[1].Title));
    }

    [Fact]
    public async Task C5_MovieDetailShowsDetailsAndPlaysFromResumePosition()
    {
        // Stores progress of 30 out of 5700 for this device before the page opens, so the play
        // link below must carry start 30.
        await Backend.Client.PutAsJsonAsync($"api/progress/Movie/1?deviceId={DeviceIdProvider.Current}", new WatchProgressUpsertDto(30, 5700));
        var vm = (MovieDetailViewModel)(await GoAsync<MovieDetailPage>("MovieDetailPage?id=1")).BindingContext;
        await Wait.Until(() => vm is { Movie: not null, IsBusy: false }, what: "the movie");
        Assert.Equal("2021 · 95 دقيقة · مغامرة، دراما · ⭐ 7.4", vm.Details);
        var link = await LaunchAsync(() => vm.PlayCommand.ExecuteAsync(null));
        Assert.Equal(("Movie", "1", "1", "30", "رحلة الصحراء"), (link["type"], link["id"], link["seekable"], link["start"], link["title"]));
    }

    [Fact]
    public async Task C6_SeriesShowsSeasonsAndOpensAnEpisode()
    {
        var vm = (SeriesDetailViewModel)(await GoAsync<SeriesDetailPage>("SeriesDetailPage?id=1")).BindingContext;
        await Wait.Until(() => !vm.IsBusy && vm.Seasons.Count == 2 && vm.Genres != null, what: "the series");
        Assert.Equal(["S1E1", "S1E2", "S1E3"], vm.Episodes.Select(e => e.EpisodeLabel));
        // Picking the second season replaces the episode list with its two episodes and moves
        // IsSelected from the first season to the second.
        vm.SelectSeasonCommand.Execute(vm.Seasons[1]);
        Assert.Equal(("S2E1,S2E2", false, true), (string.Join(",", vm.Episodes.Select(e => e.EpisodeLabel)), vm.Seasons[0].IsSelected, vm.Seasons[1].IsSelected));
        var link = await LaunchAsync(() => vm.OpenEpisodeCommand.ExecuteAsync(vm.Episodes[0]));
        Assert.Equal(("Episode", "4", "1"), (link["type"], link["id"], link["seekable"]));
    }

    [Fact]
    public async Task C7_StandingsShowTheGroupTable()
    {
        // The route gives an empty title, yet vm.Title ends up as the league name, so the title
        // must come from the loaded table.
        var vm = (StandingsViewModel)(await GoAsync<StandingsPage>("StandingsPage?id=1&title=")).BindingContext;
        await Wait.Until(() => vm.Rows.Count == 3, what: "the table");
        Assert.Equal(("الدوري المصري", "الأهلي", 9), (vm.Title, vm.Rows[0].TeamName, vm.Rows[0].Points));
    }

    [Fact]
    public async Task C8_PlayerRankingRanksRowsInServerOrder()
    {
        var vm = (PlayerRankingViewModel)(await GoAsync<PlayerRankingPage>("PlayerRankingPage?id=1&title=x")).BindingContext;
        await Wait.Until(() => vm.Rows.Count == 3, what: "the rows");
        Assert.Equal(("أهداف", "x"), (vm.ValueLabel, vm.GroupTitle));
        // The ranks 1 to 3 follow the order the rows arrive from the server. They are not
        // re-sorted on the device.
        Assert.Equal([(1, "وسام أبو علي"), (2, "ناصر منسي"), (3, "فيستون ماييلي")], vm.Rows.Select(r => (r.Rank, r.PlayerName)));
    }

    [Fact]
    public async Task C9_CustomItemShowsItsBody()
    {
        var section = await SectionAsync("المزيد");
        // The first item of this section is a custom item; its body must appear in the page's
        // visible text.
        await section.OpenItemCommand.ExecuteAsync(section.Items[0]);
        Assert.Contains("AlveRex يجمع القنوات والأفلام والمسلسلات في مكان واحد.", Text(await PageAsync<CustomItemDetailPage>()));
    }

    [Fact]
    public async Task C10_SearchFindsChannelsAndMatchesAndPlaysAChannel()
    {
        var vm = (SearchViewModel)(await GoAsync<SearchPage>("//search")).BindingContext;
        // Setting QueryText alone starts the search, and results arrive later, hence the waits.
        // The second query replaces the first query's results.
        vm.QueryText = "الأهلي";
        await Wait.Until(() => vm.Results.Any(r => r.Title == "الأهلي × الزمالك"), what: "the match");
        vm.QueryText = "News";
        var news = await Wait.Until(() => vm.Results.FirstOrDefault(r => r.Title == "AlveRex News"), what: "the channel");
        var link = await LaunchAsync(() => vm.OpenItemCommand.ExecuteAsync(news));
        Assert.Equal(("Channel", "3", "0"), (link["type"], link["id"], link["start"]));
    }

    [Fact]
    public async Task C11_NewsListOpensDetailWithFallbackTitle()
    {
        var list = (NewsListViewModel)(await GoAsync<NewsListPage>("//news")).BindingContext;
        await Wait.Until(() => list.Items.Count == 3, what: "the news");
        // Opens the second news item. DisplayTitle then comes from the loaded item.
        await list.OpenCommand.ExecuteAsync(list.Items[1]);
        var detail = (NewsDetailViewModel)(await PageAsync<NewsDetailPage>()).BindingContext;
        await Wait.Until(() => detail.Item?.Body == "أعلن النادي التعاقد مع مهاجم جديد لمدة ثلاث سنوات.", what: "the body");
        Assert.Equal("صفقة جديدة للنادي", detail.DisplayTitle);
        // With id 0 the page title is taken from the route. Id 99 finds no item, and once loading
        // ends the route title is shown instead.
        Assert.Equal("x", (await GoAsync<NewsDetailPage>("NewsDetailPage?id=0&title=x")).Title);
        var missing = (NewsDetailViewModel)(await GoAsync<NewsDetailPage>("NewsDetailPage?id=99&title=" + Uri.EscapeDataString("خبر"))).BindingContext;
        await Wait.Until(() => !missing.IsBusy && missing.DisplayTitle == "خبر", what: "the fallback title");
    }

    [Fact]
    public async Task C12_QuranReciterSurahPlaysAudio()
    {
        var reciters = (QuranRecitersViewModel)(await GoAsync<QuranRecitersPage>("//quran")).BindingContext;
        await Wait.Until(() => reciters.Reciters.Count == 3, what: "the reciters");
        await reciters.OpenCommand.ExecuteAsync(reciters.Reciters[0]);
        var surahs = (QuranSurahsViewModel)(await PageAsync<QuranSurahsPage>()).BindingContext;
        await Wait.Until(() => surahs.Surahs.Count == 4, what: "the surahs");
        // The second surah gives an audio link on the backend ending in 002.mp3. Its title joins
        // the surah name and the reciter with " - ".
        var link = await LaunchAsync(() => surahs.PlayCommand.ExecuteAsync(surahs.Surahs[1]));
        Assert.Equal((Backend.Client.BaseAddress + "media/quran/11/002.mp3", "سورة البقرة - عبد الباسط عبد الصمد", "audio"),
            (link["url"], link["title"], link["type"]));
    }

    [Fact]
    public async Task C13_SocialStreamsFilterByPlatformAndOpenAStream()
    {
        var vm = (SocialStreamsViewModel)(await GoAsync<SocialStreamsPage>("//social")).BindingContext;
        await Wait.Until(() => vm.Streams.Count == 4, what: "the streams");
        // Of the four streams, only one remains after filtering to Kick, and that stream's URL is
        // what gets launched.
        await vm.SelectPlatformCommand.ExecuteAsync("Kick");
        var kick = Assert.Single(vm.Streams);
        var link = await LaunchAsync(() => vm.OpenStreamCommand.ExecuteAsync(kick));
        Assert.Equal(Backend.Client.BaseAddress + "media/live/kick1.m3u8", link["url"]);
    }

    [Fact]
    public async Task C14_NotificationSwitchesAreKeptAndTeamPickerChangesTheCount()
    {
        // Clears the stored team choice first, so the count starts at 0 whatever earlier runs
        // left.
        await Get<NotificationPreferencesService>().SetSelectedTeamIdsAsync([]);
        var page = (await GoAsync<NotificationSettingsPage>("//notifications"));
        var vm = (NotificationSettingsViewModel)page.BindingContext;
        vm.SocialLiveEnabled = false;
        page.FindByName<Picker>("MatchModePicker").SelectedIndex = (int)MatchNotificationMode.SelectedTeams;
        // A new view model built over the same service reads back both choices. This proves they
        // are stored, not just held in the first view model.
        var again = new NotificationSettingsViewModel(Get<NotificationPreferencesService>());
        Assert.Equal((false, MatchNotificationMode.SelectedTeams), (again.SocialLiveEnabled, again.MatchMode));

        await vm.OpenTeamPickerCommand.ExecuteAsync(null);
        var picker = (TeamPickerViewModel)(await PageAsync<TeamPickerPage>()).BindingContext;
        await Wait.Until(() => picker.Teams.Count == 7, what: "the teams");
        // Toggling two teams and going back must raise the settings page's count to 2, so the
        // count is refreshed on return.
        await picker.ToggleCommand.ExecuteAsync(picker.Teams[0]);
        await picker.ToggleCommand.ExecuteAsync(picker.Teams[3]);
        await CatalogApp.Shell.GoToAsync("..");
        await PageAsync<NotificationSettingsPage>();
        await Wait.Until(() => vm.SelectedTeamsCount == 2, what: "the count");
    }

    [Fact]
    public async Task C15_MatchCardOpensDetailWithScoreLineupsTabsClockAndAScorer()
    {
        var home = await HomeAsync();
        await home.ItemTappedCommand.ExecuteAsync(((ProductSectionViewModel)home.Sections.First(s => s.Title == "المباريات")).Products[0]);
        var page = await PageAsync<MatchDetailPage>();
        var vm = (MatchDetailViewModel)page.BindingContext;
        // The wait covers both the score label and the lineup because they may arrive at different
        // times. The home side's lineup is selected first.
        await Wait.Until(() => page.FindByName<Label>("ScoreLbl").Text == "2 - 1" && vm.SelectedSideLineup != null, what: "the match");
        Assert.Contains("استاد القاهرة", Text(page));
        Assert.Equal(("الأهلي", "4-3-3"), (vm.SelectedSideTeamName, vm.SelectedSideLineup!.Formation));
        vm.SelectLineupSideCommand.Execute("Away");
        Assert.Equal(("الزمالك", "4-2-3-1"), (vm.SelectedSideTeamName, vm.SelectedSideLineup!.Formation));
        vm.SelectTabCommand.Execute("Events");
        Assert.True(vm.IsEventsTab && !vm.IsLineupTab);
        Assert.Contains("40 · yellow · عمر جابر", Text(page));
        var goals = page.FindByName<CollectionView>("GoalsCollection");
        // Selecting the goal whose PlayerId is 21 must open that scorer's player page.
        goals.SelectedItem = ((IEnumerable<MatchGoalDto>)goals.ItemsSource).First(g => g.PlayerId == 21);
        var scorer = (PlayerDetailViewModel)(await PageAsync<PlayerDetailPage>()).BindingContext;
        await Wait.Until(() => scorer.Player?.Name == "أحمد سيد", what: "the scorer");

        var live = (MatchDetailViewModel)(await GoAsync<MatchDetailPage>("MatchDetailPage?id=2")).BindingContext;
        // The live match's clock is checked only by period, base minute and the mm:ss shape of its
        // text.
        var clock = await Wait.Until(() => live.Clock, what: "the clock");
        Assert.Equal(("1H", 35), (clock.PeriodText, clock.MinuteBase));
        Assert.Matches(@"^\d\d:\d\d$", clock.ClockText);
    }

    [Fact]
    public async Task C16_LauncherOpensTokenAndDirectLinks()
    {
        var launcher = Get<PlayerLauncher>();
        // A seekable movie starting at 75 is launched with a token rather than a URL. Resolving
        // that token with the link's device id returns the server's full title, not the short
        // title passed here.
        var link = await LaunchAsync(() => launcher.LaunchAsync("ليلة", "Movie", 2, true, 75));
        Assert.Equal(("ليلة", "1", "75", "Movie", "2", DeviceIdProvider.Current), (link["title"], link["seekable"], link["start"], link["type"], link["id"], link["device"]));
        var resolved = await Backend.Client.PostAsJsonAsync("api/play/resolve", new { token = link["token"], deviceId = link["device"] });
        Assert.Equal("ليلة القاهرة", (await resolved.Content.ReadFromJsonAsync<StreamResolveResultDto>())!.Play!.Title);

        // A direct match source is passed through unchanged, query string included. The whole
        // dictionary is compared, so the two null arguments must add no fields.
        link = await LaunchAsync(() => launcher.LaunchMatchSourceAsync("مباراة", "http://s/x.m3u8?a=1&b=2", "UA/1", "http://r/", null, null));
        Assert.Equal(new Dictionary<string, string> { ["url"] = "http://s/x.m3u8?a=1&b=2", ["title"] = "مباراة", ["ua"] = "UA/1", ["referer"] = "http://r/" }, link);
    }
}
