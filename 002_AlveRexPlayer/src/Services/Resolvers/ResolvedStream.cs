namespace AlveRex.Player.Services;

/// <summary>
/// What a stream resolver found: the media URL, its type ("hls", "mp4", "dash") and the headers the
/// media host expects. List-shaped answers (alternates, qualities, server pages) hold more of these.
/// </summary>
public sealed record ResolvedStream(
    string MediaUrl,
    string StreamType = "hls",
    string? UserAgent = null,
    string? Referer = null,
    string? Origin = null,
    string? CookieHeader = null)
{
    /// <summary>Page the media was found on (or, for server lists, the page still to resolve).</summary>
    public string? PageUrl { get; init; }
    public string? Name { get; init; }
    /// <summary>Vertical resolution of a quality variant; 0 when unknown.</summary>
    public int Height { get; init; }
    public string? DrmClearKeyJson { get; init; }
    /// <summary>Other streams of the same content: alternates, qualities or servers, best first.</summary>
    public IReadOnlyList<ResolvedStream> AlternateSources { get; init; } = [];
}
