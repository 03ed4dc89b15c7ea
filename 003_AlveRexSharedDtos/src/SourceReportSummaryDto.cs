/*
 * Per-channel-source report summary giving a report count and the latest report timestamp.
 */
namespace AlveRex.Shared.Dtos;

public record SourceReportSummaryDto(
    int ChannelSourceId,
    string ChannelName,
    string SourceLabel,
    int ReportCount,
    DateTime LastReportedAt);
