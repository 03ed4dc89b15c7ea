namespace AlveRex.Shared.Dtos;

/// <summary>
/// A catalog category as the category lists carry it.
/// </summary>
public record CategoryDto(int Id, string Name, string? ImageUrl);
