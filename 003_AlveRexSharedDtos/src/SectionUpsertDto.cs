/*
 * Section fields with no Id; settings stay an unparsed JSON string.
 */
namespace AlveRex.Shared.Dtos;

public record SectionUpsertDto(
    string Type,
    int Order,
    string SettingsJson,
    bool IsActive
);
