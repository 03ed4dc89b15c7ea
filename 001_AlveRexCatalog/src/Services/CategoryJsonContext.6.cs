using System.Collections.Generic;
using System.Text.Json.Serialization;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Services;

/// <summary>
/// AOT-safe JSON serialization context for Category-module DTOs.
/// Covers the Movie/Series/Channel/Category shapes with the nested
/// source + playback profile reachable from MovieDto.
/// </summary>
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
[JsonSerializable(typeof(List<MovieDto>))]
[JsonSerializable(typeof(List<SeriesDto>))]
[JsonSerializable(typeof(List<ChannelDto>))]
[JsonSerializable(typeof(List<CategoryDto>))]
public partial class CategoryJsonContext : JsonSerializerContext { }
