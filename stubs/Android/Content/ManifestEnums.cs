// Stands in for Android.Content.PM.LaunchMode, ScreenOrientation and ConfigChanges (manifest values).
namespace Android.Content.PM;

public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5 }

/// <summary>
/// Holds only some of the real Android flags.
/// </summary>
[Flags]
public enum ConfigChanges
{
    Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800, Density = 0x1000
}
