namespace AlveRex.Catalog;

/// <summary>
/// The catalog's start (next issue); for now only the app's services, which pages and view
/// models created by XAML read.
/// </summary>
public static class MauiProgram
{
    public static IServiceProvider Services { get; set; }
}
