/*
 * Keeps a newest-first list of watch positions, one entry per caller-chosen key. The list is
 * loaded lazily from a JSON file on first use, and the whole file is rewritten on every record.
 * One semaphore serializes loading, recording and reading, so the cached list is never read while
 * it changes. Readers always get a copy of the list.
 */
using System.Text.Json;

namespace AlveRex.Player.Services;

/// <summary>
/// The device's own watch history (also for links that the server does not know), kept in memory
/// and as JSON in the app's data directory. One entry per key, at most 200, newest first.
/// </summary>
public class LocalWatchHistoryService
{
    /// <summary>
    /// Record trims the list to this many entries, dropping the oldest.
    /// </summary>
    private const int MaxEntries = 200;
    /// <summary>
    /// Web defaults write camelCase property names and read them case-insensitively.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    /// <summary>
    /// Allows one holder at a time. EnsureLoadedAsync relies on being called while this is held.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    /// <summary>
    /// Null until the first load. After that it is the only copy, and the file is written from it.
    /// </summary>
    private List<LocalWatchHistoryEntry>? _entries;

    private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "watch_history.json");

    public async Task RecordAsync(string key, string title, string url, int positionSeconds, int durationSeconds)
    {
        await _gate.WaitAsync();
        try
        {
            var entries = await EnsureLoadedAsync();
            // Re-recording a key moves it to the front: recording a, then b, then a gives [a, b].
            entries.RemoveAll(e => e.Key == key);
            entries.Insert(0, new LocalWatchHistoryEntry
            {
                Key = key, Title = title, Url = url,
                PositionSeconds = positionSeconds, DurationSeconds = durationSeconds, LastWatchedAt = DateTime.UtcNow,
            });
            // With 201 entries, index 200 (the oldest) is removed.
            if (entries.Count > MaxEntries) entries.RemoveRange(MaxEntries, entries.Count - MaxEntries);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            // This runs after the in-memory list has changed. If the write throws, the finally
            // still releases the gate.
            await File.WriteAllTextAsync(FilePath, JsonSerializer.Serialize(entries, Json));
        }
        finally { _gate.Release(); }
    }

    /// <summary>
    /// Goes through GetAllAsync, so it takes the gate and searches a copy.
    /// </summary>
    public async Task<LocalWatchHistoryEntry?> GetAsync(string key) =>
        (await GetAllAsync()).FirstOrDefault(e => e.Key == key);

    public async Task<IReadOnlyList<LocalWatchHistoryEntry>> GetAllAsync()
    {
        await _gate.WaitAsync();
        // The spread copies the list, so callers can enumerate it while a later RecordAsync
        // changes the cache.
        try { return [.. await EnsureLoadedAsync()]; }
        finally { _gate.Release(); }
    }

    /// <summary>
    /// Must be called with _gate held. Later calls return the cached list without touching the
    /// file.
    /// </summary>
    private async Task<List<LocalWatchHistoryEntry>> EnsureLoadedAsync()
    {
        if (_entries != null) return _entries;
        // A missing file or JSON "null" gives an empty list, and malformed JSON does too; the next
        // record then overwrites the file. Other exceptions propagate and leave _entries null, so
        // the next call tries to load again.
        try
        {
            _entries = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<List<LocalWatchHistoryEntry>>(await File.ReadAllTextAsync(FilePath), Json) ?? []
                : [];
        }
        catch (JsonException) { _entries = []; }
        return _entries;
    }
}
