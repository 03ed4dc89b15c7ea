// Stands in for Android.Content.Context: the package name and package manager of the running app.
using Android.Content.PM;

namespace Android.Content;

/// <summary>Base of Application and Activity; the package is the one of the running Application.</summary>
public abstract class Context
{
    public virtual string? PackageName => Android.App.Application.Context?.PackageName;
    public virtual PackageManager? PackageManager => Android.App.Application.Context?.PackageManager;
    public virtual Context? ApplicationContext => Android.App.Application.Context;
}
