/*
 * Turns a pasted M3U channel entry, or a url followed by "|" and header pairs, into an address
 * with User-Agent, Referer and Origin. VLC option lines are read first and pipe pairs second, so
 * pipe values override them.
 */
using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>
/// Reads an M3U channel snippet (<c>#EXTINF</c>/<c>#EXTVLCOPT:http-user-agent=…</c> lines and the
/// stream line) or a Kodi-style <c>url|User-Agent=…&amp;Referer=…</c> link.
/// </summary>
public static class M3uSnippetParser
{
    /// <summary>The entry, or null when the text is a plain URL and not a snippet.</summary>
    public static M3uSnippetEntry? TryParse(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        // Splits on both CR and LF, trims each line and drops blank lines.
        var lines = text.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        // The text counts as a snippet if any line starts with "#EXT".
        var isSnippet = lines.Any(l => l.StartsWith("#EXT", StringComparison.OrdinalIgnoreCase));
        // The stream line is the first line that is not a comment and contains "://".
        var urlLine = lines.FirstOrDefault(l => !l.StartsWith('#') && l.Contains("://"));
        // Returns null when there is no stream line, or for a lone url with neither "#EXT" lines
        // nor "|".
        if (urlLine is null || (!isSnippet && !urlLine.Contains('|'))) return null;
        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var opt in lines.Where(l => l.StartsWith("#EXTVLCOPT:", StringComparison.OrdinalIgnoreCase)))
        {
            // For example, "#EXTVLCOPT:http-user-agent=A/1.0" gives the key "http-user-agent" and
            // the value "A/1.0". Any further '=' stays in the value.
            var kv = opt["#EXTVLCOPT:".Length..].Split('=', 2);
            // VLC option names become header names by substring replacement. A later duplicate
            // overwrites an earlier one.
            if (kv.Length == 2) headers[kv[0].Trim().Replace("http-referrer", "Referer").Replace("http-user-agent", "User-Agent").Replace("http-origin", "Origin")] = kv[1].Trim();
        }
        // For example, "u|User-Agent=A&Referer=B" gives the address "u" and two headers. Values
        // are unescaped; keys are not.
        var pipe = urlLine.Split('|', 2);
        if (pipe.Length == 2)
            foreach (var kv in pipe[1].Split('&').Select(p => p.Split('=', 2)).Where(kv => kv.Length == 2))
                headers[kv[0].Trim()] = Uri.UnescapeDataString(kv[1].Trim());
        // Returns the first non-empty value among the names. The dictionary ignores case, so only
        // the "Referrer" spelling adds a real alternative.
        string? Get(params string[] names) => names.Select(n => headers.GetValueOrDefault(n)).FirstOrDefault(v => !string.IsNullOrEmpty(v));
        // pipe[0] is the address without its header suffix.
        return new M3uSnippetEntry(pipe[0].Trim(), Get("User-Agent", "user-agent"), Get("Referer", "Referrer"), Get("Origin"));
    }
}
