using System.Collections.Generic;
using System.Text.Json.Serialization;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Services
{
    [JsonSerializable(typeof(List<MovieDto>))]
    [JsonSerializable(typeof(List<SeriesDto>))]
    [JsonSerializable(typeof(List<ChannelDto>))]
    [JsonSerializable(typeof(List<CategoryDto>))]
    [JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
    public partial class CategoryJsonContext : JsonSerializerContext
    {
    }
}
