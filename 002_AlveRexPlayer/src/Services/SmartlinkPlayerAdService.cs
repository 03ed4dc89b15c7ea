namespace AlveRex.Player.Services;

/// <summary>
/// Smartlink ads: the unit code is the ad's link, opened in the browser as the pre-roll.
/// </summary>
public class SmartlinkPlayerAdService : IPlayerAdService
{
    public static bool CanServe(string unitCode) =>
        Uri.TryCreate(unitCode, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp);

    /// <summary>A link has nothing to load ahead.</summary>
    public Task PreloadAsync(string unitCode) => Task.CompletedTask;

    /// <summary>True when the browser took the link.</summary>
    public async Task<bool> ShowPreRollAsync(string unitCode, CancellationToken ct = default)
    {
        if (!CanServe(unitCode) || ct.IsCancellationRequested) return false;
        try
        {
            return await Launcher.Default.OpenAsync(new Uri(unitCode));
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"[Smartlink] {ex.Message}");
            return false;
        }
    }
}
