// Stand-in for the platform side of a MAUI app on a device: installs the dispatcher and Essentials,
// opens the app's window with a handler, answers dialogs, and reads what the current page shows.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AlveRex.MauiHost;

public static class HeadlessHost
{
    public static RecordingLauncher Launcher { get; } = new();
    private static bool _installed;

    /// <summary>Answers a dialog: (kind "alert"/"prompt"/"sheet", title, message, buttons) -> the button text or entry.</summary>
    public static Func<string, string?, string?, string[], string?> Answer { get; set; } = (_, _, _, _) => null;

    /// <summary>Dialogs shown so far, one line each.</summary>
    public static List<string> Dialogs { get; } = [];

    public static void Install(string packageName, string version = "1.0.0", string build = "1")
    {
        if (_installed) return;
        _installed = true;
        DispatcherProvider.SetCurrent(new InlineDispatcherProvider());
        // One data folder per app, kept between starts; ALVEREX_DATA_DIR puts the apps' folders elsewhere.
        var root = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("ALVEREX_DATA_DIR")
            ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), packageName)).FullName;
        Essentials.Install(new FilePreferences(Path.Combine(root, "preferences.json")), typeof(Preferences), "SetDefault");
        Essentials.Install(new FileSecureStorage(Path.Combine(root, "secure-storage.json")), typeof(SecureStorage), "SetDefault");
        Essentials.Install(new FolderFileSystem(root), typeof(FileSystem), "SetCurrent");
        Essentials.Install(Launcher, typeof(Microsoft.Maui.ApplicationModel.Launcher), "SetDefault");
        Essentials.Install(new HostConnectivity(), typeof(Connectivity), "SetCurrent");
        Essentials.Install(new HostAppInfo(packageName, version, build), typeof(AppInfo), "SetCurrent");
    }

    /// <summary>Resolves the app, creates its window and gives it a handler, as the platform does at start.</summary>
    public static Window Open(MauiApp app)
    {
        var application = app.Services.GetRequiredService<IApplication>();
        var window = (Window)application.CreateWindow(null);
        var handler = new HostWindowHandler();
        handler.SetMauiContext(new MauiContext(app.Services));
        window.Handler = handler;
        Attach(window, app.Services);
        return window;
    }

    /// <summary>
    /// Does for a window with a handler what the platform's native window does: answers its dialogs, subscribes
    /// its alert manager again whenever a new root page drops the subscription, marks shown pages as drawn (which
    /// releases the dialogs they hold back) and creates shell content when it is first shown.
    /// </summary>
    public static void Attach(Window window, IServiceProvider services)
    {
        window.Handler!.SetMauiContext(new MauiContext(new DialogServices(services)));
        var alerts = typeof(Window).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(window)!;
        var subscribe = alerts.GetType().GetMethod("Subscribe", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)!;
        var subscription = alerts.GetType().GetProperty("Subscription", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)!;
        lock (RenderLoops)
        {
            RenderLoops.GetValueOrDefault(window)?.Dispose();
            RenderLoops[window] = new Timer(_ =>
            {
                // Only the running app's windows are on screen.
                if (window.Parent != Application.Current) return;
                try
                {
                    if (subscription.GetValue(alerts) is null) subscribe.Invoke(alerts, null);
                    Render(window);
                }
                catch (Exception e) { Console.WriteLine($"! render: {e.GetBaseException().Message}"); }
            }, null, 0, 20);
        }
        // As the platform's shell renderer does, a newly shown shell item gets its page at once.
        void Hook(Shell shell) => shell.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Shell.CurrentItem)) Render(window); };
        window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page) && window.Page is Shell s) Hook(s); };
        if (window.Page is Shell shell) Hook(shell);
        Render(window);
    }

    private static readonly PropertyInfo PlatformEnabled =
        typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)!;

    private static readonly Dictionary<Window, Timer> RenderLoops = [];
    private static readonly FieldInfo Pending = typeof(Page).GetField("_pendingActions", BindingFlags.NonPublic | BindingFlags.Instance)!;
    private static readonly MethodInfo Flush = typeof(Page).GetMethod("FlushPendingActions", BindingFlags.NonPublic | BindingFlags.Instance)!;

    /// <summary>One pass of the render loop; also callable to settle at once.</summary>
    public static void Render(Window window)
    {
        lock (window) Draw(window);
    }

    private static void Draw(Window window)
    {
        if (window.Page is Shell { Parent: not null, CurrentItem.CurrentItem.CurrentItem: IShellContentController { Page: null } content })
            content.GetOrCreateContent();
        var root = window.Page;
        var pages = new List<Page?> { root, (root as Shell)?.CurrentPage };
        if (root != null) pages.AddRange(root.Navigation.ModalStack);
        foreach (var page in pages.OfType<Page>())
        {
            if (!page.IsPlatformEnabled) PlatformEnabled.SetValue(page, true);
            if (Pending.GetValue(page) is List<Action> { Count: > 0 }) Flush.Invoke(page, [page, EventArgs.Empty]);
        }
    }

    private sealed class HostWindowHandler() : ElementHandler<IWindow, object>(ElementHandler.ElementMapper)
    {
        protected override object CreatePlatformElement() => new();
    }

    private static string? Ask(string kind, string? title, string? message, params string?[] buttons)
    {
        var shown = buttons.Where(b => !string.IsNullOrEmpty(b)).Select(b => b!).ToArray();
        Dialogs.Add($"[{kind}] {title} | {message} | {string.Join(" / ", shown)}");
        Console.WriteLine(Dialogs[^1]);
        return Answer(kind, title, message, shown);
    }

    private sealed class DialogServices(IServiceProvider inner) : IServiceProvider, IKeyedServiceProvider
    {
        public object? GetService(Type serviceType) => inner.GetService(serviceType);
        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"{serviceType} {serviceKey}");

        public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>((_, a) =>
                Task.FromResult(Ask("alert", a.Title, a.Message, a.Accept, a.Cancel) is { } r && r == a.Accept)),
            "Microsoft.Maui.Controls.DisplayPrompt" => new Func<Page, PromptArguments, Task<string?>>((_, a) =>
                Task.FromResult(Ask("prompt", a.Title, a.Message, a.Accept, a.Cancel))),
            "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string?>>((_, a) =>
                Task.FromResult(Ask("sheet", a.Title, null, [.. a.Buttons, a.Cancel, a.Destruction]))),
            _ => (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
        };
    }
}
