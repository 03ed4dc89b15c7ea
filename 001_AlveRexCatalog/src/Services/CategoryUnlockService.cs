namespace AlveRex.Catalog.Services;

/// <summary>
/// Password-protected categories the server has opened during this run of the app; they open
/// without a prompt until the app is closed.
/// </summary>
public class CategoryUnlockService
{
    private readonly HashSet<int> _unlocked = [];

    public bool IsUnlocked(int categoryId) { lock (_unlocked) return _unlocked.Contains(categoryId); }

    public void MarkUnlocked(int categoryId) { lock (_unlocked) _unlocked.Add(categoryId); }
}
