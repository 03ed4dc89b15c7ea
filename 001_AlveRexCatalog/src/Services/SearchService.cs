/*
 * Sends a trimmed, URL-escaped query to the server's search endpoint and returns its
 * SearchResultDto.
 */
using System.Net.Http.Json;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Services;

/// <summary>Server search of channels and matches by name.</summary>
public class SearchService
{
    private readonly HttpClient _http;

    public SearchService(HttpClient http) => _http = http;

    /// <summary>
    /// query must not be null. "  red car " is sent as q=red%20car. A null body becomes an empty
    /// result, while HTTP failures throw.
    /// </summary>
    public async Task<SearchResultDto> SearchAsync(string query, CancellationToken ct) =>
        await _http.GetFromJsonAsync<SearchResultDto>($"api/search?q={Uri.EscapeDataString(query.Trim())}", ct)
        ?? new SearchResultDto([], []);
}
