// Stands in for Java.Lang.JavaSystem (java.lang.System). Exit records the status instead of ending the host process.
namespace Java.Lang;

/// <summary>The Java runtime's System class.</summary>
public static class JavaSystem
{
    /// <summary>Stand-in hook: the status given to the last Exit call, or null when the app never asked to exit.</summary>
    public static int? ExitStatus { get; private set; }
    /// <summary>Stand-in hook: raised when the app asks the runtime to exit.</summary>
    public static event Action<int>? ExitRequested;

    public static void Exit(int status)
    {
        ExitStatus = status;
        Console.WriteLine($"I/System: exit({status}) requested");
        ExitRequested?.Invoke(status);
    }
}
