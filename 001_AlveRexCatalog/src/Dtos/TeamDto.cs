namespace AlveRex.Shared.Dtos;

/// <summary>
/// A team the user can follow in the match notifications (team picker). (Catalog only.)
/// </summary>
public record TeamDto(int Id, string Name, string? LogoUrl);
