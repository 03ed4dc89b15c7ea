/*
 * Defines immutable records for match data: a full match view with optional live-clock,
 * penalty-score and channel details, a narrower shape for entering match values, and HTTP header
 * values for a match server.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace AlveRex.Shared.Dtos;

// ════════════════════════════════════════════════════════════════════════════════
// MATCHES
// ════════════════════════════════════════════════════════════════════════════════

public record MatchDto(
    int Id,
    string HomeTeam,
    string AwayTeam,
    string HomeTeamLogo,
    string AwayTeamLogo,
    string Competition,
    DateTime MatchDateTime,
    int ChannelId,
    string Status,
    int? HomeScore = null,
    int? AwayScore = null,
    bool IsFeatured = false,
    List<ChannelSourceOptionDto>? Channels = null,
    int? LiveMinuteBase = null,
    string? LivePeriod = null,
    DateTime? LiveSyncedAt = null,
    int? PenaltyHomeScore = null,
    int? PenaltyAwayScore = null);

/// <summary>
/// Omits Id and the live, penalty and channel fields; scores default to null and the featured flag
/// to false when left out.
/// </summary>
public record MatchUpsertDto(
    string HomeTeam,
    string AwayTeam,
    string HomeTeamLogo,
    string AwayTeamLogo,
    string Competition,
    DateTime MatchDateTime,
    int ChannelId,
    string Status,
    int? HomeScore = null,
    int? AwayScore = null,
    bool IsFeatured = false);

/// <summary>
/// System.Text.Json reads and writes UserAgent under the key "User-Agent", which is not a valid C#
/// identifier.
/// </summary>
public record MatchServerHeadersDto(
    string Referer,
    string Origin,
    [property: JsonPropertyName("User-Agent")] string UserAgent);
