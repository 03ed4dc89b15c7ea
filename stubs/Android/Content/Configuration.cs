// Stands in for Android.Content.Res.Configuration.
namespace Android.Content.Res;

/// <summary>Device configuration handed to configuration callbacks.</summary>
public class Configuration { }
