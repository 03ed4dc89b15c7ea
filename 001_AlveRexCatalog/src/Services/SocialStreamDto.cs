namespace AlveRex.Catalog.Services;

/// <summary>
/// A live stream of a creator on a social platform (Kick, Twitch, YouTube, TikTok). StreamUrl is
/// the playable link (an m3u8 plays directly), SourceUrl the channel page; either may be empty.
/// </summary>
public record SocialStreamDto(
    int Id,
    string Title,
    string AuthorName,
    string? AuthorAvatar,
    string? ThumbnailUrl,
    string Platform,
    string StreamUrl,
    string? SourceUrl,
    string? Category,
    int ViewerCount,
    bool IsLive);
