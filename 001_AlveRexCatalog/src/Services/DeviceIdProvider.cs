namespace AlveRex.Catalog.Services;

/// <summary>
/// This install's device id: made once, kept in Preferences, and sent with progress, screens,
/// reports and play tokens.
/// </summary>
public static class DeviceIdProvider
{
    private const string Key = "device_id";
    private static string? _current;

    public static string Current => _current ??= Load();

    private static string Load()
    {
        var id = Preferences.Default.Get(Key, "");
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString("N");
            Preferences.Default.Set(Key, id);
        }
        return id;
    }
}
