using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// ForaFile player links list a file per quality, Playerjs style: <c>[360p]https://…/a.mp4,[720p]https://…/b.mp4</c>,
/// either as the whole link or in the <c>file</c> parameter of a player URL.
/// </summary>
public static partial class ForaFilePlayerLinkParser
{
    public static bool IsSupportedUrl(string? url) => ListOf(url) is not null;

    /// <summary>The qualities in the link's order; empty when it lists none.</summary>
    public static List<ForaFileQualityVariant> Parse(string? url) =>
        ListOf(url) is { } list
            ? [.. VariantRegex().Matches(list).Select(m => new ForaFileQualityVariant(m.Groups["label"].Value.Trim(), m.Groups["url"].Value.Trim(),
                Regex.Match(m.Groups["label"].Value, @"\d{3,4}") is { Success: true } h ? int.Parse(h.Value) : 0))]
            : [];

    private static string? ListOf(string? url)
    {
        if (string.IsNullOrWhiteSpace(url)) return null;
        var list = url.TrimStart().StartsWith('[') ? url.Trim()
            : Regex.Match(url, @"[?&]file=([^&]+)") is { Success: true } q ? Uri.UnescapeDataString(q.Groups[1].Value) : null;
        return list is not null && VariantRegex().IsMatch(list) ? list : null;
    }

    [GeneratedRegex(@"\[(?<label>[^\]]+)\](?<url>https?://[^\s,\[]+)")]
    private static partial Regex VariantRegex();
}
