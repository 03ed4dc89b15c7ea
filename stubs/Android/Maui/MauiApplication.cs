// Stands in for Microsoft.Maui.MauiApplication (Android only): on create it builds the MauiApp and resolves the
// IApplication, as MAUI does on a device.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui;

/// <summary>The Android Application that hosts a MAUI app.</summary>
public abstract class MauiApplication : Android.App.Application, IPlatformApplication
{
    public static MauiApplication? Current { get; private set; }

    public IServiceProvider Services { get; private set; } = null!;
    public IApplication Application { get; private set; } = null!;

    protected abstract MauiApp CreateMauiApp();

    public override void OnCreate()
    {
        Current = this;
        IPlatformApplication.Current = this;
        Services = CreateMauiApp().Services;
        Application = Services.GetRequiredService<IApplication>();
        base.OnCreate();
    }
}
