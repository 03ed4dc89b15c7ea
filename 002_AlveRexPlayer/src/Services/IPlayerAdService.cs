namespace AlveRex.Player.Services;

/// <summary>
/// Shows full-screen ads by unit code. A result of false means no ad was shown (no fill or an
/// error); playback goes on either way.
/// </summary>
public interface IPlayerAdService
{
    Task PreloadAsync(string unitCode);

    /// <summary>True when an ad was shown to its end.</summary>
    Task<bool> ShowPreRollAsync(string unitCode, CancellationToken ct = default);
}
