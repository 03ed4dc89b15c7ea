// Stands in for Android.App.Application: the process-wide app object, reachable as Application.Context.
using Android.Content;
using Android.Content.PM;

namespace Android.App;

/// <summary>The running app; its package name is its assembly's name in lower case.</summary>
public class Application : Context
{
    private PackageManager? _packageManager;

    /// <summary>The application object once it has been created (null before).</summary>
    public static Context? Context { get; private set; }

    public Application() => Context = this;

    public override string? PackageName => GetType().Assembly.GetName().Name?.ToLowerInvariant();
    public override PackageManager? PackageManager => _packageManager ??= new PackageManager(this);
    public override Context? ApplicationContext => this;

    public virtual void OnCreate() { }
}
