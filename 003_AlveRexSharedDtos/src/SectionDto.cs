/*
 * Same fields as SectionAdminDto plus a nullable Data object of any type.
 */
namespace AlveRex.Shared.Dtos;

public record SectionDto(
    int Id,
    string Type,
    int Order,
    string SettingsJson,
    bool IsActive,
    object? Data
);
