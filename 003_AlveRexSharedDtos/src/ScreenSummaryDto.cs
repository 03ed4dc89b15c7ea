/*
 * Immutable id, key and title triple, with value-based equality from the record.
 */
namespace AlveRex.Shared.Dtos;

public record ScreenSummaryDto(int Id, string Key, string Title);
