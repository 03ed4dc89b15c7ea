using System.Diagnostics;

namespace AlveRex.Player.Services;

/// <summary>
/// Looks for su binaries, root managers and hooking frameworks on the file system, an attached
/// debugger, and hooking libraries mapped into this process. Each call checks again.
/// </summary>
public class DeviceIntegrityService : IDeviceIntegrityService
{
    private static readonly string[] RootPaths =
    [
        "/system/bin/su", "/system/xbin/su", "/sbin/su", "/su/bin/su", "/system/sd/xbin/su",
        "/system/bin/failsafe/su", "/data/local/su", "/data/local/bin/su", "/data/local/xbin/su",
        "/system/app/Superuser.apk", "/sbin/.magisk", "/data/adb/magisk", "/system/framework/XposedBridge.jar",
    ];

    private static readonly string[] HookLibraries = ["frida", "xposed", "substrate", "libriru"];

    public string? LastReason { get; private set; }

    public bool IsDeviceCompromised()
    {
        LastReason = RootPaths.FirstOrDefault(p => File.Exists(p) || Directory.Exists(p)) is { } path ? $"root: {path}"
            : Debugger.IsAttached ? "debugger attached"
            : FindHookLibrary() is { } lib ? $"hook: {lib}"
            : null;
        return LastReason != null;
    }

    private static string? FindHookLibrary()
    {
        try
        {
            // /proc/self/maps lists every library mapped into the process (Linux and Android).
            const string maps = "/proc/self/maps";
            if (!File.Exists(maps)) return null;
            return File.ReadLines(maps).FirstOrDefault(l => HookLibraries.Any(h => l.Contains(h, StringComparison.OrdinalIgnoreCase)));
        }
        catch (IOException) { return null; }
        catch (UnauthorizedAccessException) { return null; }
    }
}
