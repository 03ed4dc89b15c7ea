// Stands in for CommunityToolkit.Maui.AppBuilderExtensions.UseMauiCommunityToolkit (CommunityToolkit.Maui
// package), which an app's MauiProgram calls so the toolkit's XML namespace is known to its XAML.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>
    /// Loads the toolkit (this assembly) before any XAML is read, so XAML loaded at run time
    /// resolves the toolkit's XML namespace; the stand-in has no services to add.
    /// </summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
