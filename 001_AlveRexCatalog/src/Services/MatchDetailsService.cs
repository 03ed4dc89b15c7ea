/*
 * Fetches one match summary as a MatchDetailDto over the injected HttpClient, treating a 404
 * response as "no such match".
 */
using System.Net;
using System.Net.Http.Json;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog;

/// <summary>Reads a match's detail page data from the server.</summary>
public class MatchDetailsService : IMatchDetailsService
{
    private readonly HttpClient _http;

    public MatchDetailsService(HttpClient http) => _http = http;

    public async Task<MatchDetailDto?> GetDetailsAsync(int matchId)
    {
        // The path is relative: match 42 requests api/matches/42/summary against the client's base
        // address. The response is disposed when the method ends.
        using var response = await _http.GetAsync($"api/matches/{matchId}/summary");
        if (response.StatusCode == HttpStatusCode.NotFound) return null;
        // Failure statuses other than 404 throw HttpRequestException. A JSON body of null also
        // yields null.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<MatchDetailDto>();
    }
}
