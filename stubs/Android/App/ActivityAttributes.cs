// Stands in for Android.App.ActivityAttribute and IntentFilterAttribute (manifest entries of an activity).
using Android.Content.PM;

namespace Android.App;

/// <summary>
/// Declares only some of the real attribute's properties.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string? Label { get; set; }
    public string? Theme { get; set; }
    public bool MainLauncher { get; set; }
    public LaunchMode LaunchMode { get; set; }
    public ScreenOrientation ScreenOrientation { get; set; }
    public ConfigChanges ConfigurationChanges { get; set; }
    public bool SupportsPictureInPicture { get; set; }
    public bool ResizeableActivity { get; set; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class IntentFilterAttribute(string[] actions) : Attribute
{
    public string[] Actions { get; } = actions;
    public string[]? Categories { get; set; }
    public string? DataScheme { get; set; }
    public string? DataHost { get; set; }
}
