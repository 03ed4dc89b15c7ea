namespace AlveRex.Shared.Dtos;

/// <summary>
/// An ad network (AdMob, a smartlink provider, ...) that units belong to.
/// </summary>
public record AdNetworkDto(int Id, string Name, bool IsActive);

/// <summary>
/// One ad unit of a network; trigger rules name it by Id. Placement is "preroll", "banner", ...
/// </summary>
public record AdUnitDto(int Id, int NetworkId, string Placement, string UnitCode, bool IsActive);

/// <summary>
/// A house ad shown without a network: an image or video that opens TargetUrl.
/// </summary>
public record DirectAdDto(int Id, string Title, string MediaUrl, string TargetUrl, string Placement, bool IsActive);
