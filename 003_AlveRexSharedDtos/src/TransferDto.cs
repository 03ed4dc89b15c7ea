/*
 * Immutable record describing one player transfer between two teams.
 */
using System;

namespace AlveRex.Shared.Dtos
{
    /// <summary>
    /// Logos, value text and both dates may be null; IsImportant defaults to false.
    /// </summary>
    public record TransferDto(
         int Id,
         string PlayerName,
         string PlayerImage,
         string PlayerPosition,
         string TeamOutName,
         string? TeamOutLogo,
         string TeamInName,
         string? TeamInLogo,
         string TransferType,
         string? TransferValueText,
         DateTime? DateFrom,
         DateTime? DateTo,
         bool IsImportant = false
     );
}
