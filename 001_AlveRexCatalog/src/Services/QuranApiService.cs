using System.Net.Http.Json;

namespace AlveRex.Catalog.Services;

/// <summary>
/// The Quran audio API (reciters with their moshafs, and the surah names). Its answers wrap the
/// lists as {"reciters": [...]} and {"suwar": [...]}; the audio files sit under each moshaf's server.
/// </summary>
public class QuranApiService
{
    private readonly HttpClient _http;

    private sealed record RecitersResponse(List<QuranReciterDto> Reciters);
    private sealed record SuwarResponse(List<QuranSurahDto> Suwar);

    public QuranApiService(HttpClient http) => _http = http;

    public async Task<List<QuranReciterDto>> GetRecitersAsync() =>
        (await _http.GetFromJsonAsync<RecitersResponse>("api/quran/reciters?language=ar"))?.Reciters ?? [];

    public async Task<List<QuranSurahDto>> GetSuwarAsync() =>
        (await _http.GetFromJsonAsync<SuwarResponse>("api/quran/suwar?language=ar"))?.Suwar ?? [];

    /// <summary>Surah 2 of a moshaf served at ".../quran/7/" is ".../quran/7/002.mp3".</summary>
    public static string BuildAudioUrl(QuranMoshafDto moshaf, int surahId) =>
        $"{moshaf.Server.TrimEnd('/')}/{surahId:000}.mp3";
}
