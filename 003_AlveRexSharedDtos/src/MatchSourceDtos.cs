/*
 * Records for the JSON response that lists stream sources for a match: the match's live status, an
 * optional default stream and the full server list, where each server carries its URL, resolver
 * type, quality, language and headers.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace AlveRex.Shared.Dtos
{
    public record MatchServerDto(
        int Id,
        [property: JsonPropertyName("server_name")] string ServerName,
        [property: JsonPropertyName("stream_url")] string StreamUrl,
        [property: JsonPropertyName("resolver_type")] string ResolverType,
        string Quality,
        string Language,
        MatchServerHeadersDto Headers);

    public record MatchSourcesResponseDto(
        string Status,
        [property: JsonPropertyName("match_id")] int MatchId,
        [property: JsonPropertyName("match_title")] string MatchTitle,
        [property: JsonPropertyName("is_live")] bool IsLive,
        
        [property: JsonPropertyName("default_stream")] MatchServerDto? DefaultStream,
        [property: JsonPropertyName("all_servers")] List<MatchServerDto> AllServers);
}
