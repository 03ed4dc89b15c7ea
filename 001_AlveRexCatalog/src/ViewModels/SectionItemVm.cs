namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// One item of a home section as the section pages and search show it. Kind says how it opens
/// (Category, Series, Movie, StandingsGroup, PlayerRankingGroup, Channel, Episode, Custom...);
/// Play is null for items that do not play. The trailing members default so that search results
/// need only the first five.
/// </summary>
public record SectionItemVm(
    int Id,
    string Title,
    string? ImageUrl,
    string? Subtitle,
    PlayRef? Play,
    string Kind = "",
    string? ContentType = null,
    bool IsLocked = false,
    string? Body = null,
    bool IsUnderMaintenance = false,
    int DurationSeconds = 0,
    string? VideoUrl = null)
{
    /// <summary>A custom item with a body opens its detail page instead of playing.</summary>
    public bool HasBody => !string.IsNullOrWhiteSpace(Body);
}
