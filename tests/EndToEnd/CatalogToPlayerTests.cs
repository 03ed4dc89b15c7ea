using System.Net.Http.Json;
using System.Reflection;
using AlveRex.Catalog.Services;
using AlveRex.Catalog.ViewModels;
using AlveRex.MauiHost;
using AlveRex.Player.Services;
using AlveRex.Player.ViewModels;
using AlveRex.Shared;
using AlveRex.Shared.Dtos;
using AlveRex.Tests.Player;
using AlveRex.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using PlayerPage = AlveRex.Player.MainPage;

namespace AlveRex.Tests.EndToEnd;

/// <summary>Play from the catalog (C16) reaches the player (P3, P4, P6) and comes back to the series page (C6).</summary>
[Collection("player")]
public class CatalogToPlayerTests
{
    [Fact]
    public async Task EpisodeResumesInThePlayerAndItsReportedProgressShowsOnTheSeriesPage()
    {
        // The current app is put back afterwards, and the ads list that playing behind the check fetched is
        // forgotten (PlayerAdsService keeps it for the process).
        var app = Application.Current;
        try { await RunAsync(); }
        finally
        {
            Application.Current = app;
            typeof(PlayerAdsService).GetField("_active", BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, null);
        }
    }

    private static async Task RunAsync()
    {
        // The catalog as started from its MauiProgram; the player's app is made current below.
        var catalog = CatalogApp.Services;
        var device = DeviceIdProvider.Current;
        await Backend.Client.PutAsJsonAsync($"api/progress/Episode/3?deviceId={device}", new WatchProgressUpsertDto(2, 8));
        var series = await SeriesAsync(catalog);
        var episode = series.Episodes.Single(e => e.EpisodeLabel == "S1E3");
        Assert.Equal(0.25, episode.ProgressFraction);

        // The episode opens the player's deep link with its resume position.
        var opened = HeadlessHost.Launcher.Opened.Count;
        await series.OpenEpisodeCommand.ExecuteAsync(episode);
        var link = HeadlessHost.Launcher.Opened.Skip(opened).Single().OriginalString;
        Assert.Contains($"&seekable=1&start=2&type=Episode&id=3&device={device}", link);

        // The player's activity takes it to its page; the page's own API chain is refused by the signature check ...
        Application.Current = (Application)PlayerApp.Shell.Window.Parent;
        PlayerJobTests.Open(link);
        var page = (PlayerViewModel)(await PlayerJobTests.PageAsync<PlayerPage>()).BindingContext;
        await Wait.Until(() => page.Title == "الحلقة 3" && page.StatusMessage == "تعذّر تجهيز البث، حاول مرة أخرى", what: "the refused resolve");
        var request = (TokenPlayRequestDto)typeof(PlayerViewModel).GetField("_tokenRequest", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(page)!;
        Assert.Equal((2, "Episode", 3, device), (request.StartPositionSeconds, request.ContentType, request.ContentId, request.DeviceId));

        // ... so the request the link carried plays behind the check: the first source, from the resume position.
        using var run = new PlayerRun(PlayerApp.ViewModel());
        await run.Vm.StartAsync(request);
        Assert.Equal($"ready {ApiConstants.BaseUrl}media/vod/ep3.m3u8", await run.UntilReadyAsync());
        Assert.Equal(2000, run.Renderer.RequestedStartPositionMs);
        await Wait.Until(() => run.Renderer.CurrentPosition >= 3000, what: "playback past the resume position");
        run.Vm.Pause();
        var reported = await Wait.Until(() => Backend.Client.GetFromJsonAsync<WatchProgressDto>($"api/progress/Episode/3?deviceId={device}")
            .Result is { PositionSeconds: > 2 } p ? p : null, what: "the reported progress");

        // The series page, opened again, shows the reported progress for that episode.
        var shown = (await SeriesAsync(catalog)).Episodes.Single(e => e.Id == 3);
        Assert.Equal(8, reported.DurationSeconds);
        Assert.Equal(reported.PositionSeconds / 8.0, shown.ProgressFraction);
        Assert.Equal($"{40 - reported.PositionSeconds * 5} د متبقية", shown.MetaLabel);
    }

    private static async Task<SeriesDetailViewModel> SeriesAsync(IServiceProvider catalog)
    {
        var vm = catalog.GetRequiredService<SeriesDetailViewModel>();
        vm.SeriesId = 1;
        await vm.LoadAsync();
        return vm;
    }
}
