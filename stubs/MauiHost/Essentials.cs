// Stand-ins for the device's Essentials (Preferences, SecureStorage, FileSystem, Launcher,
// Connectivity, AppInfo), installed the way the platform installs its own.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AlveRex.MauiHost;

/// <summary>A dictionary kept in a JSON file of the app's data folder, written on each change, as a device keeps it between starts.</summary>
public abstract class FileStore(string file)
{
    protected readonly ConcurrentDictionary<string, string> Values =
        File.Exists(file) ? JsonSerializer.Deserialize<ConcurrentDictionary<string, string>>(File.ReadAllText(file))! : new();
    protected void Save() { lock (Values) File.WriteAllText(file, JsonSerializer.Serialize(Values)); }
}

/// <summary>Preferences, each value kept as its JSON.</summary>
public sealed class FilePreferences(string file) : FileStore(file), IPreferences
{
    private static string K(string key, string? name) => (name ?? "") + "|" + key;
    public bool ContainsKey(string key, string? sharedName = null) => Values.ContainsKey(K(key, sharedName));
    public void Remove(string key, string? sharedName = null) { Values.TryRemove(K(key, sharedName), out _); Save(); }
    public void Clear(string? sharedName = null)
    {
        foreach (var k in Values.Keys.Where(k => k.StartsWith((sharedName ?? "") + "|"))) Values.TryRemove(k, out _);
        Save();
    }
    /// <summary>
    /// Any type JSON can serialise is accepted here. The platform's Preferences supports only a
    /// fixed set of simple types and throws NotSupportedException for others.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName = null) { Values[K(key, sharedName)] = JsonSerializer.Serialize(value); Save(); }
    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        Values.TryGetValue(K(key, sharedName), out var v) ? JsonSerializer.Deserialize<T>(v)! : defaultValue;
}

/// <summary>
/// Values are written to the JSON file as plain text, whereas the platform's SecureStorage encrypts
/// them.
/// </summary>
public sealed class FileSecureStorage(string file) : FileStore(file), ISecureStorage
{
    public Task<string?> GetAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var v) ? v : null);
    public Task SetAsync(string key, string value) { Values[key] = value; Save(); return Task.CompletedTask; }
    public bool Remove(string key) { var removed = Values.TryRemove(key, out _); Save(); return removed; }
    public void RemoveAll() { Values.Clear(); Save(); }
}

public sealed class FolderFileSystem(string root) : IFileSystem
{
    public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(root, "cache")).FullName;
    public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(root, "data")).FullName;
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(root, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(root, filename)));
}

/// <summary>Opens nothing: records each URI and hands it to whoever plays the other app.</summary>
public sealed class RecordingLauncher : ILauncher
{
    public ConcurrentQueue<Uri> Opened { get; } = new();
    public event Action<Uri>? UriOpened;
    /// <summary>
    /// Every URI counts as openable here, whereas the platform asks the system whether some app can
    /// handle it.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { Opened.Enqueue(uri); UriOpened?.Invoke(uri); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) => Task.FromResult(false);
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

public sealed class HostConnectivity : IConnectivity
{
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    /// <summary>
    /// The network always reads as reachable over Ethernet and the change event is never raised,
    /// unlike the platform, which reports the device's real state.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
}

public sealed class HostAppInfo(string packageName, string version, string build) : IAppInfo
{
    public string PackageName => packageName;
    public string Name => packageName;
    public string VersionString => version;
    public Version Version => Version.Parse(version);
    public string BuildString => build;
    public void ShowSettingsUI() { }
    public AppTheme RequestedTheme => AppTheme.Dark;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.RightToLeft;
}

public static class Essentials
{
    /// <summary>Installs each stand-in through the internal setter the platform itself uses.</summary>
    public static void Install(object instance, Type facade, string setter) =>
        facade.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [instance]);
}
