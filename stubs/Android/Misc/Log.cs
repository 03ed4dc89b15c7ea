// Stands in for Android.Util.Log: writes logcat-style lines ("I/tag: message") to the console.
namespace Android.Util;

/// <summary>The system log.</summary>
public static class Log
{
    public static int Verbose(string tag, string msg) => Write('V', tag, msg);
    public static int Debug(string tag, string msg) => Write('D', tag, msg);
    public static int Info(string tag, string msg) => Write('I', tag, msg);
    public static int Warn(string tag, string msg) => Write('W', tag, msg);
    public static int Error(string tag, string msg) => Write('E', tag, msg);

    private static int Write(char priority, string tag, string msg)
    {
        var line = $"{priority}/{tag}: {msg}";
        Console.WriteLine(line);
        return line.Length;
    }
}
