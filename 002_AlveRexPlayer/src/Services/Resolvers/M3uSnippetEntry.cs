using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>The stream of an M3U snippet and the headers it names (null when not given).</summary>
public sealed record M3uSnippetEntry(string Url, string? UserAgent, string? Referer, string? Origin);
