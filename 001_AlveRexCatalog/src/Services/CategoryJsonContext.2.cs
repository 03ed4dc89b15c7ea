using AlveRex.Shared.Dtos;
using System.Text.Json.Serialization;

namespace AlveRex.Catalog.Services;

[JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true)]
[JsonSerializable(typeof(List<MovieDto>))]
[JsonSerializable(typeof(List<SeriesDto>))]
[JsonSerializable(typeof(List<ChannelDto>))]
[JsonSerializable(typeof(List<CategoryDto>))]
public partial class CategoryJsonContext : JsonSerializerContext { }
