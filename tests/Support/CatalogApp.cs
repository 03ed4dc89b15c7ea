using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json.Nodes;
using AlveRex.Catalog;
using AlveRex.MauiHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace AlveRex.Tests.Support;

/// <summary>
/// The catalog started as a device starts it, once per run: MauiProgram, its window on the headless host, the
/// shell. Use() makes it the current app again (the player's tests run in the same process).
/// </summary>
public static class CatalogApp
{
    private static readonly Lazy<(MauiApp App, Window Window)> Started = new(() =>
    {
        HeadlessHost.Install("com.alverex.catalog");
        _ = Backend.Client;
        var app = MauiProgram.CreateMauiApp();
        return (app, HeadlessHost.Open(app));
    });

    public static Window Window => Started.Value.Window;
    public static IServiceProvider Services => Started.Value.App.Services;
    public static Shell Shell => (Shell)Window.Page!;

    public static void Use()
    {
        Application.Current = (Application)Window.Parent;
        MauiProgram.Services = Services;
        HeadlessHost.Answer = (_, _, _, _) => null;
        Wait.Until(() => Window.Page is Shell).Wait();
    }

    public static T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>Navigates as the app does and returns the page shown, its view model ready.</summary>
    public static async Task<T> GoAsync<T>(string route, IDictionary<string, object>? query = null) where T : Page
    {
        await (query is null ? Shell.GoToAsync(route) : Shell.GoToAsync(route, query));
        return await PageAsync<T>();
    }

    public static Task<T> PageAsync<T>() where T : Page => Wait.Until(() =>
    {
        HeadlessHost.Render(Window);
        return Shell.CurrentPage as T;
    }, what: typeof(T).Name);

    public static object? Call(object target, string method, params object?[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(target, args);

    /// <summary>The deep link the action opens, as its query values.</summary>
    public static async Task<Dictionary<string, string>> LaunchAsync(Func<Task> action)
    {
        var before = HeadlessHost.Launcher.Opened.Count;
        await action();
        var uri = await Wait.Until(() => HeadlessHost.Launcher.Opened.Skip(before).FirstOrDefault(), what: "the deep link");
        Assert.StartsWith("alverexplayer://play?", uri.OriginalString);
        return uri.Query.TrimStart('?').Split('&').Select(p => p.Split('=', 2))
            .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
    }

    /// <summary>Switches maintenance in the server's general settings.</summary>
    public static async Task MaintenanceAsync(bool on, string message)
    {
        var settings = await Backend.Client.GetFromJsonAsync<JsonObject>("api/settings/general");
        (settings!["maintenanceEnabled"], settings["maintenanceMessage"]) = (on, message);
        (await Backend.Client.PutAsJsonAsync("api/settings/general", settings)).EnsureSuccessStatusCode();
    }

    public static T? Find<T>(Element e) where T : Element =>
        e as T ?? ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().Select(Find<T>).FirstOrDefault(x => x != null);

    /// <summary>A client whose server can't be reached.</summary>
    public static HttpClient Down => new() { BaseAddress = new Uri("http://127.0.0.1:9/") };

    /// <summary>A client on the backend that holds back the requests matching a path part until released.</summary>
    public static HttpClient Held(string pathPart, Task release) =>
        new(new Holding(pathPart, release)) { BaseAddress = Backend.Client.BaseAddress };

    private sealed class Holding(string part, Task release) : DelegatingHandler(new HttpClientHandler())
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            if (request.RequestUri!.PathAndQuery.Contains(part)) await release.WaitAsync(ct);
            return await base.SendAsync(request, ct);
        }
    }
}

[CollectionDefinition("catalog")]
public sealed class CatalogCollection;
