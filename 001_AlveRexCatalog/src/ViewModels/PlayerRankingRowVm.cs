using Microsoft.Maui.Graphics;

namespace AlveRex.Catalog.ViewModels;

/// <summary>Sıralama veya oyuncu profili tek satırı (hizmetten ayrı model).</summary>
public record PlayerRankingRowVm(
    int Rank,
    string PlayerName,
    string TeamName,
    string? PhotoUrl,
    int Value)
{
    /// <summary>
    /// A whitespace-only URL counts as no photo, so initials are shown instead.
    /// </summary>
    public bool HasPhoto => !string.IsNullOrWhiteSpace(PhotoUrl);
    public string Initials => AvatarIdentity.InitialsFor(PlayerName);
    public string AvatarColor => AvatarIdentity.ColorFor(PlayerName);
}
