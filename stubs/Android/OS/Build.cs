// Stands in for Android.OS.Build.VERSION and BuildVersionCodes. The stand-in device runs Android 14 (API 34).
namespace Android.OS;

public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33, UpsideDownCake = 34 }

/// <summary>Facts about the device build.</summary>
public static class Build
{
    public static class VERSION
    {
        public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        public static string Release => "14";
    }
}
