namespace AlveRex.Shared.Dtos;

/// <summary>
/// A live channel as search results and category lists carry it.
/// </summary>
public record ChannelDto(int Id, string Name, string LogoUrl);
