using System.Text.Json.Serialization;

namespace AlveRex.Catalog.Services;

/// <summary>
/// A reciter as the Quran audio API lists him, with his recorded moshafs; the first one is the
/// one the app plays.
/// </summary>
public record QuranReciterDto(
    int Id,
    string Name,
    [property: JsonPropertyName("moshaf")] List<QuranMoshafDto> Moshaf)
{
    [JsonIgnore]
    public QuranMoshafDto? PrimaryMoshaf => Moshaf?.FirstOrDefault();
}
