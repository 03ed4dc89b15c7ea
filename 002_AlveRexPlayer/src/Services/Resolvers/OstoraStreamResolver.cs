using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Ostora live links are plain HLS addresses without an extension; the caller only marks them as
/// HLS, so this resolver just recognises them.
/// </summary>
public sealed class OstoraStreamResolver(HttpClient http)
{
    public static bool IsSupportedUrl(string? url) => IsOnHosts(url, "ostora.tv ostora.live ostorakora.com");
}
