/*
 * Same fields as AdTriggerRuleDto minus Id, so one shape serves create and update.
 */
namespace AlveRex.Shared.Dtos;

public record AdTriggerRuleUpsertDto(string TriggerType, int ClickThreshold, int AdUnitId, string TargetApp, bool IsActive);
