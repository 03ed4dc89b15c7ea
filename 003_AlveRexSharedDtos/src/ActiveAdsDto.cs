/*
 * Immutable record grouping four lists: networks, units, direct ads and trigger rules.
 */
namespace AlveRex.Shared.Dtos;

public record ActiveAdsDto(
    List<AdNetworkDto> Networks,
    List<AdUnitDto> Units,
    List<DirectAdDto> DirectAds,
    List<AdTriggerRuleDto> TriggerRules
);
