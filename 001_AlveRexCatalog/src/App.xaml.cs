using AlveRex.Catalog.Services;
using Microsoft.Extensions.DependencyInjection;

namespace AlveRex.Catalog;

/// <summary>
/// The catalog application. Its window first shows an empty page while the general settings load;
/// then maintenance on shows MaintenancePage with the server's message, otherwise the shell.
/// </summary>
public partial class App : Application
{
    private readonly IServiceProvider _services;

    public App(IServiceProvider services)
    {
        InitializeComponent();
        _services = services;
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        var window = new Window(new ContentPage { BackgroundColor = (Color)Resources["GlassBg"] });
        _ = ShowStartPageAsync(window);
        return window;
    }

    private async Task ShowStartPageAsync(Window window)
    {
        var settingsService = _services.GetRequiredService<GeneralSettingsService>();
        var settings = await settingsService.FetchAndCacheAsync();
        // Never-seen settings count as maintenance off, as MaintenancePage's retry does.
        Dispatcher.Dispatch(() => window.Page = settings is { MaintenanceEnabled: true }
            ? new MaintenancePage(settingsService, _services, settings.MaintenanceMessage)
            : _services.GetRequiredService<AppShell>());
    }
}
