using System.Net.Http.Json;
using AlveRex.MauiHost;
using AlveRex.Player;
using AlveRex.Player.Platforms.Android;
using AlveRex.Player.Services;
using AlveRex.Player.ViewModels;
using AlveRex.Shared;
using AlveRex.Shared.Dtos;
using AndroidX.Media3.ExoPlayer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Instrumentation = Android.App.Instrumentation;

namespace AlveRex.Tests.Support;

/// <summary>
/// The player started as a device starts it, once per collection: MainApplication (MauiProgram) then MainActivity
/// created and resumed on the headless host, against the backend replacement.
/// </summary>
public sealed class PlayerApp
{
    public static readonly Instrumentation Device = new();
    public static MainActivity Activity { get; private set; } = null!;
    public static IServiceProvider Services { get; private set; } = null!;
    private static readonly Lazy<bool> Started = new(() =>
    {
        HeadlessHost.Install("com.alverex.player", "1.0.0", "1");
        _ = Backend.Client;
        var app = new MainApplication();
        Device.CallApplicationOnCreate(app);
        Services = app.Services;
        Activity = new MainActivity();
        Device.CallActivityOnCreate(Activity, null);
        Device.CallActivityOnResume(Activity);
        _ = CurrentPage;
        return true;
    });

    public PlayerApp() => _ = Started.Value;

    public static Shell Shell => (Shell)((Window)Activity.MauiWindow!).Page!;

    /// <summary>The page shown, its shell content created as a renderer would when shown.</summary>
    public static Page? CurrentPage
    {
        get
        {
            if (Shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content) content.GetOrCreateContent();
            return Shell.CurrentPage;
        }
    }

    /// <summary>A plain client with the API key: what the app's chains send once past the signature check.</summary>
    public static HttpClient Api(HttpMessageHandler? handler = null)
    {
        var client = new HttpClient(handler ?? new HttpClientHandler());
        client.DefaultRequestHeaders.Add("X-Api-Key", ApiConstants.ApiKeyValue);
        return client;
    }

    /// <summary>The app's services with some replaced, e.g. API clients over <see cref="Api"/> (behind the check).</summary>
    public static IServiceProvider With(params object[] replacements) => new Replacing(Services, replacements);

    /// <summary>A view model from the app's services, behind the check: its API services go over <see cref="Api"/>.</summary>
    public static PlayerViewModel ViewModel(HttpMessageHandler? resolve = null, params object[] more) =>
        new(With([new StreamResolveService(Api(resolve)), new PlayerGeneralSettingsService(Api()), new PlayerAdsService(Api()),
            new WatchProgressReporter(Api()), new LiveViewerReporter(Api()), .. more]));

    public static async Task<string> TokenAsync(string type, int id, string device)
    {
        var response = await Backend.Client.PostAsJsonAsync("api/play/token", new { contentType = type, contentId = id, deviceId = device });
        return (await response.Content.ReadFromJsonAsync<PlayTokenResponseDto>())!.Token;
    }

    /// <summary>Settings with the site hosts, as the backend serves them.</summary>
    public static GeneralSettingsDto Settings => new PlayerGeneralSettingsService(Api()).FetchLatestSettingsAsync().Result;

    private sealed class Replacing(IServiceProvider inner, object[] replacements) : IServiceProvider
    {
        public object? GetService(Type type) => replacements.FirstOrDefault(type.IsInstanceOfType) ?? inner.GetService(type);
    }
}

[CollectionDefinition("player")]
public sealed class PlayerCollection : ICollectionFixture<PlayerApp>;

/// <summary>A view model playing into its own engine, and what the renderer was given along the way.</summary>
public sealed class PlayerRun : IDisposable
{
    public PlayerViewModel Vm { get; }
    public ExoPlayerEngine Engine { get; } = new(PlayerApp.Activity);
    public StandInExoPlayer Renderer => (StandInExoPlayer)Engine.Player;
    /// <summary>Each URL the renderer finished with: "ready URL" or "error URL".</summary>
    public List<string> Outcomes { get; } = [];

    public PlayerRun(PlayerViewModel vm)
    {
        Vm = vm;
        Engine.Ready += () => { lock (Outcomes) Outcomes.Add("ready " + Renderer.CurrentMediaItem?.Uri); };
        Engine.Error += _ => { lock (Outcomes) Outcomes.Add("error " + Renderer.CurrentMediaItem?.Uri); };
        vm.AttachEngine(Engine);
    }

    /// <summary>The start of a run made by <see cref="Catalog"/>, until its first source's attempt ends.</summary>
    public Task Started { get; private set; } = Task.CompletedTask;

    /// <summary>A catalog request whose server answer carries the given sources (from the backend's sites).</summary>
    public static async Task<PlayerRun> CatalogAsync(PlaySourceDto[] sources, bool seekable = true, int start = 0, string type = "Movie", params object[] more)
    {
        var run = Catalog(sources, seekable, start, type, more);
        await run.Started;
        return run;
    }

    public static PlayerRun Catalog(PlaySourceDto[] sources, bool seekable = true, int start = 0, string type = "Movie", params object[] more)
    {
        var answer = new StreamResolveResultDto(false, null, new PlayRequestDto("t", seekable, start, type, 1, [.. sources]));
        var run = new PlayerRun(PlayerApp.ViewModel(new Answering(answer), more));
        run.Started = run.Vm.StartAsync(new TokenPlayRequestDto("t", "tok", seekable, start, type, 1, "dev-tests"));
        return run;
    }

    public static PlaySourceDto Source(string url, string type = "auto", string? name = null) =>
        new(name ?? url, url, type, new PlaybackProfileDto(), null, null, null);

    public Task<string> UntilReadyAsync() => Wait.Until(() => Outcomes.LastOrDefault(o => o.StartsWith("ready ")));

    public void Dispose()
    {
        Vm.Dispose();
        Engine.Dispose();
    }

    /// <summary>The server's answer to api/play/resolve for a test's content; other calls go to the backend.</summary>
    private sealed class Answering(StreamResolveResultDto answer) : DelegatingHandler(new HttpClientHandler())
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct) =>
            request.RequestUri!.AbsolutePath.EndsWith("api/play/resolve")
                ? Task.FromResult(new HttpResponseMessage { Content = JsonContent.Create(answer) })
                : base.SendAsync(request, ct);
    }
}

/// <summary>Sends a resolver's requests for its public domain to a local site of the backend instead.</summary>
public sealed class ToLocalSite(string host) : DelegatingHandler(new HttpClientHandler())
{
    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        request.RequestUri = new UriBuilder(request.RequestUri!) { Scheme = "http", Host = host, Port = new Uri(ApiConstants.BaseUrl).Port }.Uri;
        return base.SendAsync(request, ct);
    }
}
