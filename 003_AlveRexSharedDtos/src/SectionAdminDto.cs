/*
 * Section fields with settings kept as a raw JSON string and no data payload.
 */
namespace AlveRex.Shared.Dtos;

public record SectionAdminDto(
    int Id,
    string Type,
    int Order,
    string SettingsJson,
    bool IsActive
);
