/*
 * Immutable record describing a trigger rule: a click threshold tied to an ad unit id and a target
 * app.
 */
namespace AlveRex.Shared.Dtos;

public record AdTriggerRuleDto(int Id, string TriggerType, int ClickThreshold, int AdUnitId, string TargetApp, bool IsActive);
