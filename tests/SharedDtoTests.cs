/*
 * Checks that the shared DTO records round-trip through System.Text.Json with web defaults.
 * Serialized output is searched for the snake_case and header-style names the records declare, and
 * partial JSON is read back to see which defaults survive and when an explicit null wins.
 */
using System.Text.Json;
using AlveRex.Shared.Dtos;

namespace AlveRex.Tests;

/// <summary>D1: the shared records carry the JSON names and defaults they declare.</summary>
public class SharedDtoTests
{
    /// <summary>
    /// Web defaults write camelCase and read names case-insensitively, so any other casing in the
    /// output comes from a record's own name attribute.
    /// </summary>
    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    [Fact]
    public void RecordsSerializeWithTheirDeclaredJsonNames()
    {
        var headers = JsonSerializer.Serialize(new MatchServerHeadersDto("r", "o", "ua"), Web);
        // The hyphenated name shows the rename is applied per property, alongside the camelCase
        // referer.
        Assert.Contains("\"User-Agent\":\"ua\"", headers);
        Assert.Contains("\"referer\":\"r\"", headers);

        var ev = JsonSerializer.Serialize(new MatchEventDto(10, "goal", "home", "P", null, "img"), Web);
        Assert.Contains("\"player_image\":\"img\"", ev);

        var server = new MatchServerDto(1, "S1", "http://x/a.m3u8", "hls", "HD", "ar", new MatchServerHeadersDto("", "", "ua"));
        var sources = JsonSerializer.Serialize(new MatchSourcesResponseDto("ok", 7, "A - B", true, server, [server]), Web);
        // Each snake_case name must appear as a property key, including those on the nested server
        // records.
        foreach (var name in new[] { "server_name", "stream_url", "resolver_type", "match_id", "match_title", "is_live", "default_stream", "all_servers" })
            Assert.Contains($"\"{name}\":", sources);

        var player = JsonSerializer.Serialize(new MatchLineupPlayerDto("N", 9, "i", "FW", "g", "7.1", false, 1, 0, 0, 0, 0), Web);
        Assert.Contains("\"position_label\":\"FW\"", player);
        Assert.Contains("\"own_goals\":0", player);

        // Reading the output back fills the nested records from their snake_case keys.
        var back = JsonSerializer.Deserialize<MatchSourcesResponseDto>(sources, Web)!;
        Assert.Equal("S1", back.AllServers[0].ServerName);
        Assert.Equal("ua", back.DefaultStream!.Headers.UserAgent);
    }

    [Fact]
    public void GeneralSettingsKeepDefaultsWhenOmittedAndTakeExplicitNull()
    {
        // Only one field is present; every other property keeps its initializer default.
        var omitted = JsonSerializer.Deserialize<GeneralSettingsDto>("{\"maintenanceEnabled\":true}", Web)!;
        Assert.True(omitted.MaintenanceEnabled);
        Assert.Equal("ar", omitted.PrimaryLanguage);
        Assert.Equal("تمام", omitted.WelcomePrimaryButtonText);
        Assert.True(omitted.UpdateEnabled);
        Assert.Equal(0, omitted.LatestVersionCode);
        Assert.Equal(0.95, omitted.LogoMaskOpacity);
        Assert.Equal(0, omitted.LogoMaskWidth);
        Assert.Equal("none", omitted.ExitMessageMode);

        // An explicit null overrides a non-null default instead of being skipped.
        var nulled = JsonSerializer.Deserialize<GeneralSettingsDto>("{\"primaryLanguage\":null,\"logoMaskBadgeText\":null}", Web)!;
        Assert.Null(nulled.PrimaryLanguage);
        Assert.Null(nulled.LogoMaskBadgeText);
    }
}
