using System.Text.Json;

namespace AlveRex.Catalog.Services;

/// <summary>
/// Device cache of API answers: one JSON file per key under FileSystem.AppDataDirectory/api-cache,
/// holding the value and when it was saved. A missing or unreadable entry reads as null.
/// </summary>
public class ApiCacheService
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    private sealed record Entry<T>(T Value, DateTime SavedAt);

    private static string PathFor(string key)
    {
        var dir = Path.Combine(FileSystem.AppDataDirectory, "api-cache");
        Directory.CreateDirectory(dir);
        // Keys may hold spaces and Arabic text; escaping keeps them valid file names.
        return Path.Combine(dir, Uri.EscapeDataString(key) + ".json");
    }

    /// <summary>The cached value and its save time, or null.</summary>
    public async Task<(T Value, DateTime SavedAt)?> GetAsync<T>(string key)
    {
        try
        {
            var path = PathFor(key);
            if (!File.Exists(path)) return null;
            await using var stream = File.OpenRead(path);
            var entry = await JsonSerializer.DeserializeAsync<Entry<T>>(stream, Json);
            return entry is null ? null : (entry.Value, entry.SavedAt);
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    public async Task SetAsync<T>(string key, T value)
    {
        var path = PathFor(key);
        // Written to a temp file and moved, so a reader never sees half an entry.
        var temp = path + ".tmp";
        await File.WriteAllTextAsync(temp, JsonSerializer.Serialize(new Entry<T>(value, DateTime.UtcNow), Json));
        File.Move(temp, path, overwrite: true);
    }
}
