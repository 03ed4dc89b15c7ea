#nullable disable
#pragma warning disable CS0618 // Suppress warnings about obsolete properties and required members, which are implicitly triggered by JsonCodeGenerator

namespace AlveRex.Catalog.Services
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;
    using global::AlveRex.Shared.Dtos;

    /// <summary>
    /// Source-generated JSON context for category API responses.
    /// Avoids reflection-based serialization which is slow on Android.
    /// </summary>
    [JsonSourceGenerationOptions(
        PropertyNameCaseInsensitive = true)]
    [JsonSerializable(typeof(List<CategoryDto>))]
    [JsonSerializable(typeof(List<ChannelDto>))]
    [JsonSerializable(typeof(List<MovieDto>))]
    [JsonSerializable(typeof(List<SeriesDto>))]
    public partial class CategoryJsonContext : JsonSerializerContext
    {
    }
}
#pragma warning restore CS0618
#nullable restore
