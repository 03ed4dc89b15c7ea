namespace AlveRex.Shared.Dtos;

/// <summary>
/// A scorer as the player detail page shows him: name, team and goals scored. (Catalog only.)
/// </summary>
public record PlayerDetailDto(int Id, string Name, string? TeamName, int Goals);
