using System.Collections.Generic;
using System.Text.Json.Serialization;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Services;

/// <summary>
/// Katalog DTO listeleri için source-gen JSON context — ReflectionFallback'ten kaçın
/// (TrimFull native build WARN IL2026/IL3050 çözümü).
/// </summary>
[JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true
)]
[JsonSerializable(typeof(List<CategoryDto>))]
[JsonSerializable(typeof(List<MovieDto>))]
[JsonSerializable(typeof(List<SeriesDto>))]
[JsonSerializable(typeof(List<ChannelDto>))]
public partial class CategoryJsonContext : JsonSerializerContext { }
