using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Services;

/// <summary>
/// Source-generated JSON context for Category API responses.
/// Avoids reflection-based serialization which is slow on Android.
/// AOT-safe: covers the Movie/Series/Channel/Category shapes with the nested
/// source + playback profile reachable from MovieDto.
/// Katalog DTO listeleri için source-gen JSON context — ReflectionFallback'ten kaçın
/// (TrimFull native build WARN IL2026/IL3050 çözümü).
/// </summary>
[JsonSerializable(typeof(List<CategoryDto>))]
[JsonSerializable(typeof(List<ChannelDto>))]
[JsonSerializable(typeof(List<SeriesDto>))]
[JsonSerializable(typeof(List<MovieDto>))]
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
public partial class CategoryJsonContext : JsonSerializerContext
{
}
