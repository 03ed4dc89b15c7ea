using System.Text.Json.Serialization;

namespace AlveRex.Catalog.Services;

/// <summary>
/// One recording (moshaf) of a reciter: Server is the folder its surah files sit in, and
/// surah_list the comma-separated ids of the surahs it holds.
/// </summary>
public record QuranMoshafDto(
    int Id,
    string Name,
    string Server,
    [property: JsonPropertyName("surah_total")] int SurahTotal,
    [property: JsonPropertyName("surah_list")] string SurahList)
{
    [JsonIgnore]
    public IReadOnlyList<int> SurahIds => (SurahList ?? "")
        .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
        .Select(int.Parse).ToList();
}
