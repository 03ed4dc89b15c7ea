using System.Text.Json.Serialization;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Services;

[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
[JsonSerializable(typeof(List<MovieDto>))]
[JsonSerializable(typeof(List<SeriesDto>))]
[JsonSerializable(typeof(List<ChannelDto>))]
[JsonSerializable(typeof(List<CategoryDto>))]
public partial class CategoryJsonContext : JsonSerializerContext { }
