/*
 * Payload for creating a report, which carries nothing but a channel source id.
 */
namespace AlveRex.Shared.Dtos;

public record ReportCreateDto(int ChannelSourceId);
