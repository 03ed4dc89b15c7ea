namespace AlveRex.Shared.Dtos;

/// <summary>
/// A channel's own logo mask: covers the broadcaster's logo with the app's mask. With
/// FreePosition the mask is placed by percentages (0–100) of the video container instead of the
/// general settings' corner position.
/// </summary>
public record ChannelLogoMaskDto(
    bool IsEnabled,
    string? CustomUrl = null,
    bool FreePosition = false,
    double XPct = 0,
    double YPct = 0,
    double WidthPct = 0,
    double HeightPct = 0);
