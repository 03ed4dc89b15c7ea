/*
 * Episode row data with an avatar fallback built from the title, and a label showing either
 * remaining time or full duration.
 */
namespace AlveRex.Catalog.ViewModels;

public record EpisodeItemVm(
    int Id,
    string Title,
    string EpisodeLabel,
    string ThumbnailUrl,
    int DurationMinutes,
    bool IsWatched,
    double ProgressFraction)
{
    public bool HasImage => !string.IsNullOrWhiteSpace(ThumbnailUrl);

    public string Initials => AvatarIdentity.InitialsFor(Title);

    public string AvatarColor => AvatarIdentity.ColorFor(Title);

    public bool HasProgress => !IsWatched && ProgressFraction > 0.02;

    /// <summary>
    /// With 40 minutes at 0.5 progress this shows 40 - 20 = 20 remaining; Math.Max keeps it at 1 or
    /// more near the end.
    /// </summary>
    public string MetaLabel => HasProgress
        ? $"{Math.Max(1, DurationMinutes - (int)(DurationMinutes * ProgressFraction))} د متبقية"
        : $"{DurationMinutes} د";
}
