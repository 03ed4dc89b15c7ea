using System.Diagnostics;
using System.Runtime.CompilerServices;
using AlveRex.Shared;

namespace AlveRex.Tests.Support;

/// <summary>Starts the backend replacement (stubs/Backend) once for the whole run, on ApiConstants.BaseUrl.</summary>
public static class Backend
{
    private static readonly Lazy<HttpClient> Started = new(Start);

    /// <summary>Each run keeps the apps' data (HeadlessHost's ALVEREX_DATA_DIR) in a fresh folder of its own.</summary>
    [ModuleInitializer]
    internal static void FreshDataFolder() =>
        Environment.SetEnvironmentVariable("ALVEREX_DATA_DIR", Directory.CreateTempSubdirectory("alverex-tests-").FullName);

    /// <summary>A client on the running backend's base address.</summary>
    public static HttpClient Client => Started.Value;

    private static HttpClient Start()
    {
        // With UseArtifactsOutput the backend sits beside the tests (bin/AlveRex.Backend/<config>/), else in its own bin.
        var output = AppContext.BaseDirectory.TrimEnd('/', '\\');
        var dll = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(output))!, "AlveRex.Backend", Path.GetFileName(output), "AlveRex.Backend.dll");
        if (!File.Exists(dll))
        {
            var config = new DirectoryInfo(output).Parent!.Name;
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "AlveRex.slnx"))) root = root.Parent!;
            dll = Path.Combine(root.FullName, "stubs", "Backend", "bin", config, "net10.0", "AlveRex.Backend.dll");
        }
        var client = new HttpClient { BaseAddress = new Uri(ApiConstants.BaseUrl) };
        bool Up() { try { return client.GetAsync("api/settings/general").Result.IsSuccessStatusCode; } catch (AggregateException) { return false; } }
        if (Up()) throw new InvalidOperationException("A server left from another run answers on " + client.BaseAddress);
        var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\"") { UseShellExecute = false, RedirectStandardOutput = true })!;
        process.BeginOutputReadLine();
        AppDomain.CurrentDomain.ProcessExit += (_, _) => { if (!process.HasExited) process.Kill(true); };
        for (var i = 0; i < 200 && !process.HasExited; i++)
        {
            if (Up()) return client;
            Thread.Sleep(100);
        }
        throw new InvalidOperationException("The backend replacement did not start: " + dll);
    }
}
