/*
 * Opens the player for a deep link. A link is handled only if its scheme is alverexplayer and its
 * host is play. Its query string is read into a case-insensitive dictionary, and the values become
 * one of two navigation parameter sets: a token request object, or a direct URL with its header
 * values. Navigation to MainPage is then posted to the UI dispatcher. A link with neither a token
 * nor a url does nothing, and a failed navigation is logged rather than thrown.
 */
using AlveRex.Shared.Dtos;

namespace AlveRex.Player.Services;

/// <summary>
/// Opens the player page for an alverexplayer://play link. A link with a token carries catalog content
/// (TokenPlayRequestDto under "tokenRequest"); a link with a url carries a direct stream with its headers.
/// Other links are ignored.
/// </summary>
public static class DeepLinkRouter
{
    public static void HandleUri(Uri uri)
    {
        // Scheme and host are both compared case-insensitively. Any other link returns before its
        // query is parsed.
        if (!uri.Scheme.Equals("alverexplayer", StringComparison.OrdinalIgnoreCase) || !uri.Host.Equals("play", StringComparison.OrdinalIgnoreCase))
            return;
        // Keys and values are unescaped, and a repeated key keeps its first value. For example,
        // "?Token=a%20b&token=x&flag" gives Token "a b", and "flag" gets "". Split('=', 2) keeps
        // any further '=' inside the value, so "k=b=c" reads as "b=c".
        var query = uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('=', 2))
            .GroupBy(p => Uri.UnescapeDataString(p[0]), StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First().ElementAtOrDefault(1) ?? ""), StringComparer.OrdinalIgnoreCase);
        // A missing key reads as an empty string, so no check below has to handle null.
        string Get(string key) => query.GetValueOrDefault(key) ?? "";

        Dictionary<string, object> parameters;
        // The token is checked first, so a link carrying both a token and a url takes this path.
        if (Get("token") is { Length: > 0 } token)
        {
            // Only seekable "1" counts as true. A start or id that is missing or not numeric
            // becomes 0.
            parameters = new()
            {
                ["tokenRequest"] = new TokenPlayRequestDto(Get("title"), token, Get("seekable") == "1",
                    int.TryParse(Get("start"), out var start) ? start : 0, Get("type"),
                    int.TryParse(Get("id"), out var id) ? id : 0, Get("device"))
            };
        }
        else if (Get("url") is { Length: > 0 } url)
        {
            // audioOnly is true for type "audio" in any case. Absent header values are passed as
            // empty strings, not left out.
            parameters = new()
            {
                ["title"] = Get("title"), ["url"] = url, ["userAgent"] = Get("ua"), ["referer"] = Get("referer"),
                ["origin"] = Get("origin"), ["audioOnly"] = Get("type").Equals("audio", StringComparison.OrdinalIgnoreCase)
            };
        }
        else return;

        // Dispatch takes an Action, so this lambda is async void and HandleUri returns before
        // navigation finishes. Without a current Application the link is dropped.
        Application.Current?.Dispatcher.Dispatch(async () =>
        {
            try
            {
                if (Shell.Current is { } shell) await shell.GoToAsync("//MainPage", parameters);
            }
            catch (Exception e)
            {
                // Nothing can await this lambda, so an escaping exception would reach no caller;
                // it is logged with the whole link instead.
                Android.Util.Log.Error("DeepLinkRouter", $"{uri}: {e.Message}");
            }
        });
    }
}
