/*
 * Positional records that carry playback requests, token responses, stream-resolution results and
 * source or ranking summaries, compared by value.
 */
namespace AlveRex.Shared.Dtos;

/// <summary>
/// Every parameter after DeviceId has a default of null or false, so callers can pass just the
/// first seven.
/// </summary>
public record TokenPlayRequestDto(string Title, string Token, bool IsSeekable, int StartPositionSeconds, string ContentType, int ContentId, string DeviceId, string? Referer = null, string? Origin = null, string? UserAgent = null, string? ResolverType = null, string? Cookie = null, List<PlaySourceDto>? Sources = null, bool IsAudioOnly = false, int? SelectedSourceId = null, bool ShowCatalogBranding = false);
public record PlayTokenResponseDto(string Token, int ExpiresInSeconds);
public record StreamResolveResultDto(bool AdRequired, string? PreRollAdUnitIdOrCode, PlayRequestDto Play);
public record ChannelSourceOptionDto(int Id, string Label);
public record ArchiveMatchSourceOptionDto(int Id, string Label);
public record PlayerRankingGroupSummaryDto(
    int Id,
    string Name,
    string ValueLabel,
    string? LogoUrl);
