using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Services;

/// <summary>
/// Source-generated JSON context for Category API responses.
/// </summary>
[JsonSerializable(typeof(List<CategoryDto>))]
[JsonSerializable(typeof(List<ChannelDto>))]
[JsonSerializable(typeof(List<SeriesDto>))]
[JsonSerializable(typeof(List<MovieDto>))]
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
public partial class CategoryJsonContext : JsonSerializerContext
{
}
