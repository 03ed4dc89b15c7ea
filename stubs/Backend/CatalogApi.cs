// Stand-in backend: the catalog's endpoints (screens, categories, movies, series, news, matches, teams, players,
// standings, player rankings, search, social streams, reports), the Quran audio API, the shared
// play-token and watch-progress endpoints, and the media files that the seed's URLs point at.
// Data: seed/catalog.json and seed/quran.json, where "{base}" stands for ApiConstants.BaseUrl.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using AlveRex.Shared;
using AlveRex.Shared.Dtos;

namespace AlveRex.Backend;

public static class CatalogApi
{
    record Category(int Id, string Name, string? ImageUrl, string Kind, string? Password);
    record Source(int Id, string Label, string StreamUrl, string StreamType, string? SubtitleUrl, int Order, bool IsActive, PlaybackProfileDto? Playback);
    record Channel(int Id, string Name, string LogoUrl, int CategoryId, bool IsUnderMaintenance, List<Source> Sources);
    record News(int Id, string Title, string Subtitle, string ImageUrl, int Order, string Body);
    record Goal(int PlayerId, string PlayerName, int Minute, string Team, bool IsOwnGoal, bool IsPenalty);
    record MatchExtra(int MatchId, string? Stadium, string? Description, List<Goal> Goals, MatchLineupDto? Lineup, MatchEventsDto? Details, DateTime? SyncedAt);
    record Social(int Id, string Title, string AuthorName, string? AuthorAvatar, string? ThumbnailUrl, string Platform,
        string StreamUrl, string? SourceUrl, string? Category, int ViewerCount, bool IsLive, List<Source>? Sources);
    record CustomItem(int Id, string Title, string? ImageUrl, string? Subtitle, string? Body, string? ContentType, int? ContentId);
    record Video(int Id, string Title, string ImageUrl, string LeagueLabel, string VideoUrl, int? MatchId);
    record PreRoll(string ContentType, int ContentId, string UnitCode);
    record Team(int Id, string Name, string? LogoUrl);
    record SectionSeed(int Id, string Type, int Order, bool IsActive, JsonObject Settings);
    record ScreenSeed(int Id, string Key, string Title, List<SectionSeed> Sections);
    record Catalog(List<Category> Categories, List<Channel> Channels, List<MovieDto> Movies, List<SeriesDto> Series,
        List<EpisodeDto> Episodes, List<News> News, List<MatchDto> Matches, List<MatchExtra> MatchDetails,
        List<StandingsGroupDetailDto> Standings, List<PlayerRankingGroupDetailDto> PlayerRankings, List<Social> SocialStreams,
        List<CustomItem> CustomItems, List<Video> Videos, List<PreRoll> PreRoll, List<ScreenSeed> Screens,
        List<Team> Teams);

    /// <summary>One section item; SectionVmBuilder in the catalog reads exactly these (camelCase) names.</summary>
    record Item(int Id, string Title, string? ImageUrl, string? Subtitle, string Kind, string? ContentType = null, int? ContentId = null,
        bool IsSeekable = false, bool IsLocked = false, string? Body = null, bool IsUnderMaintenance = false, int DurationSeconds = 0, string? VideoUrl = null);

    record TokenRequest(string ContentType, int ContentId, string? DeviceId);
    record ResolveRequest(string Token, string? DeviceId);
    record IssuedToken(string ContentType, int ContentId, string? DeviceId, DateTime ExpiresAt);
    record UnlockRequest(string? Password);
    record Report(int ChannelId, string? DeviceId, DateTime At);

    const int TokenSeconds = 300;

    public static void Map(WebApplication app, Seed seed)
    {
        string Based(string name) => seed.Node(name).ToJsonString().Replace("{base}", ApiConstants.BaseUrl);
        var c = JsonSerializer.Deserialize<Catalog>(Based("catalog"), Seed.Json)!;
        // A live match without a sync time is served as synced now, when the backend starts, as a server that syncs its clock would.
        for (var i = 0; i < c.Matches.Count; i++)
            if (c.Matches[i] is { LiveMinuteBase: not null, LiveSyncedAt: null } live) c.Matches[i] = live with { LiveSyncedAt = DateTime.UtcNow };
        var quran = JsonNode.Parse(Based("quran"))!;
        // Progress, tokens and reports live only in these in-memory collections and start empty
        // each time Map runs.
        var progress = new ConcurrentDictionary<(string Device, string Type, int Id), WatchProgressDto>();
        var tokens = new ConcurrentDictionary<string, IssuedToken>();
        var reports = new ConcurrentQueue<Report>();

        bool Locked(int categoryId) => c.Categories.Any(x => x.Id == categoryId && x.Password != null);
        IEnumerable<MovieDto> Movies() => c.Movies.Where(m => m.IsActive && !Locked(m.CategoryId)).OrderBy(m => m.Order);
        IEnumerable<SeriesDto> Series() => c.Series.Where(s => s.IsActive && !Locked(s.CategoryId)).OrderBy(s => s.Order);
        SeriesDto? SeriesOf(EpisodeDto e) => c.Series.FirstOrDefault(s => s.Id == e.SeriesId);
        // Sources reach the apps only through play/resolve, never through the lists.
        MovieDto Public(MovieDto m) => m with { Sources = null };
        EpisodeDto PublicEp(EpisodeDto e) => e with { Sources = null };
        List<PlaySourceDto> Play(IEnumerable<Source>? sources) => (sources ?? []).Where(s => s.IsActive).OrderBy(s => s.Order)
            .Select(s => new PlaySourceDto(s.Label, s.StreamUrl, s.StreamType, s.Playback ?? new(), s.Id, s.SubtitleUrl, null)).ToList();
        Source ToSource(int id, string label, string url, string type, string? sub, int order, bool active, PlaybackProfileDto p) =>
            new(id, label, url, type, sub, order, active, p);

        // What a play token can stand for: title, seekable, sources in order.
        (string Title, bool Seekable, List<PlaySourceDto> Sources)? Content(string type, int id)
        {
            switch (type)
            {
                case "Channel" when c.Channels.FirstOrDefault(x => x.Id == id) is { } ch:
                    return (ch.Name, false, Play(ch.Sources));
                case "Movie" when c.Movies.FirstOrDefault(x => x.Id == id) is { } m:
                    return (m.Title, true, Play(m.Sources?.Select(s => ToSource(s.Id, s.Label, s.StreamUrl, s.StreamType, s.SubtitleUrl, s.Order, s.IsActive, s.Playback))));
                case "Episode" when c.Episodes.FirstOrDefault(x => x.Id == id) is { } e:
                    return ($"{SeriesOf(e)?.Title} - {e.Title}", true,
                        Play(e.Sources?.Select(s => ToSource(s.Id, s.Label, s.StreamUrl, s.StreamType, s.SubtitleUrl, s.Order, s.IsActive, s.Playback))));
                case "SocialStream" when c.SocialStreams.FirstOrDefault(x => x.Id == id) is { } so:
                    return (so.Title, false, Play(so.Sources));
                default:
                    return null;
            }
        }

        List<Item> ContinueWatching(string? deviceId) => progress
            .Where(p => p.Key.Device == deviceId && p.Value.DurationSeconds > 0 && p.Value.PositionSeconds < p.Value.DurationSeconds * 0.9)
            .OrderByDescending(p => p.Value.LastWatchedAt)
            .Select(p => p.Value)
            .Select(p => p.ContentType switch
            {
                "Movie" when c.Movies.FirstOrDefault(m => m.Id == p.ContentId) is { } m =>
                    new Item(m.Id, m.Title, m.PosterUrl, null, "Movie", "Movie", m.Id, true, DurationSeconds: p.DurationSeconds),
                "Episode" when c.Episodes.FirstOrDefault(e => e.Id == p.ContentId) is { } e =>
                    new Item(e.Id, $"{SeriesOf(e)?.Title} - {e.Title}", e.ThumbnailUrl, $"S{e.SeasonNumber}E{e.EpisodeNumber}", "Episode", "Episode", e.Id, true,
                        DurationSeconds: p.DurationSeconds),
                _ => null
            })
            .OfType<Item>().ToList();

        List<Item> Items(string type, string? deviceId) => type switch
        {
            "Categories" => c.Categories.Select(x => new Item(x.Id, x.Name, x.ImageUrl, null, "Category", IsLocked: x.Password != null)).ToList(),
            "Channels" => c.Channels.Where(x => !Locked(x.CategoryId)).Select(x => new Item(x.Id, x.Name, x.LogoUrl,
                c.Categories.FirstOrDefault(k => k.Id == x.CategoryId)?.Name, "Channel", "Channel", IsUnderMaintenance: x.IsUnderMaintenance)).ToList(),
            "Movies" => Movies().Select(m => new Item(m.Id, m.Title, m.PosterUrl, m.ReleaseYear?.ToString(), "Movie", "Movie", IsSeekable: true)).ToList(),
            "Series" => Series().Select(s => new Item(s.Id, s.Title, s.PosterUrl, s.Genres, "Series")).ToList(),
            "Videos" => c.Videos.Select(v => new Item(v.Id, v.Title, v.ImageUrl, v.LeagueLabel, "Video", VideoUrl: v.VideoUrl)).ToList(),
            "Matches" => c.Matches.OrderBy(m => m.MatchDateTime)
                .Select(m => new Item(m.Id, $"{m.HomeTeam} × {m.AwayTeam}", m.HomeTeamLogo, m.Competition, "Match")).ToList(),
            "Standings" => c.Standings.Select(g => new Item(g.Id, g.Name, g.LogoUrl, null, "StandingsGroup")).ToList(),
            "PlayerRankings" => c.PlayerRankings.Select(g => new Item(g.Id, g.Name, g.LogoUrl, g.ValueLabel, "PlayerRankingGroup")).ToList(),
            "CustomItems" => c.CustomItems.Select(x => new Item(x.Id, x.Title, x.ImageUrl, x.Subtitle, "Custom", x.ContentType, x.ContentId,
                x.ContentType is "Movie" or "Episode", Body: x.Body)).ToList(),
            "ContinueWatching" => ContinueWatching(deviceId),
            _ => []
        };

        // ── Screens: active sections in order, each filled from the catalog; empty sections are left out.
        app.MapGet("/api/screens/{key}", (string key, string? deviceId) =>
        {
            var screen = c.Screens.FirstOrDefault(s => s.Key == key);
            if (screen is null) return Results.NotFound();
            var sections = screen.Sections.Where(s => s.IsActive).OrderBy(s => s.Order)
                .Select(s => (s, items: Items(s.Type, deviceId))).Where(x => x.items.Count > 0)
                .Select(x => new SectionDto(x.s.Id, x.s.Type, x.s.Order, x.s.Settings.ToJsonString(), true, x.items)).ToList();
            return Results.Ok(new ScreenDto(screen.Id, screen.Key, screen.Title, sections));
        });

        // ── Categories
        app.MapGet("/api/categories", () => c.Categories.Select(x => new CategoryDto(x.Id, x.Name, x.ImageUrl)));
        app.MapPost("/api/categories/{id:int}/unlock", (int id, UnlockRequest body) =>
            c.Categories.FirstOrDefault(x => x.Id == id) switch
            {
                null => Results.NotFound(),
                { Password: null } => Results.Ok(),
                var cat when cat.Password == body.Password => Results.Ok(),
                _ => Results.StatusCode(403)
            });
        app.MapGet("/api/categories/{id:int}/channels", (int id) =>
            c.Channels.Where(x => x.CategoryId == id).Select(x => new ChannelDto(x.Id, x.Name, x.LogoUrl)));
        app.MapGet("/api/categories/{id:int}/movies", (int id) =>
            c.Movies.Where(m => m.CategoryId == id && m.IsActive).OrderBy(m => m.Order).Select(Public));
        app.MapGet("/api/categories/{id:int}/series", (int id) =>
            c.Series.Where(s => s.CategoryId == id && s.IsActive).OrderBy(s => s.Order));

        // ── Movies, series, episodes
        app.MapGet("/api/movies/{id:int}", (int id) =>
            c.Movies.FirstOrDefault(m => m.Id == id) is { } m ? Results.Ok(Public(m)) : Results.NotFound());
        app.MapGet("/api/series/{id:int}", (int id) =>
            c.Series.FirstOrDefault(s => s.Id == id) is { } s ? Results.Ok(s) : Results.NotFound());
        app.MapGet("/api/series/{id:int}/episodes", (int id) =>
            c.Series.Any(s => s.Id == id)
                ? Results.Ok(c.Episodes.Where(e => e.SeriesId == id).OrderBy(e => e.SeasonNumber).ThenBy(e => e.Order).Select(PublicEp))
                : Results.NotFound());

        // ── News
        app.MapGet("/api/news", () => c.News.OrderBy(n => n.Order).Select(n => new NewsSummaryDto(n.Id, n.Title, n.Subtitle, n.ImageUrl, n.Order)));
        app.MapGet("/api/news/{id:int}", (int id) => c.News.FirstOrDefault(n => n.Id == id) is { } n
            ? Results.Ok(new NewsDetailDto(n.Id, n.Title, n.Subtitle, n.ImageUrl, n.Body)) : Results.NotFound());

        // ── Matches, standings, player rankings
        app.MapGet("/api/matches", () => c.Matches.OrderBy(m => m.MatchDateTime));
        app.MapGet("/api/matches/{id:int}", (int id) => c.Matches.FirstOrDefault(m => m.Id == id) is { } m ? Results.Ok(m) : Results.NotFound());
        app.MapGet("/api/matches/{id:int}/details", (int id) =>
            c.MatchDetails.FirstOrDefault(d => d.MatchId == id) is { } d
                ? Results.Ok(new MatchDetailsResponseDto(d.MatchId, d.Lineup, d.Details, d.SyncedAt)) : Results.NotFound());
        // The match detail page's shape (catalog MatchDetailDto): match row joined with its details.
        app.MapGet("/api/matches/{id:int}/summary", (int id) =>
        {
            var m = c.Matches.FirstOrDefault(x => x.Id == id);
            if (m is null) return Results.NotFound();
            var d = c.MatchDetails.FirstOrDefault(x => x.MatchId == id);
            return Results.Ok(new
            {
                matchId = m.Id, teamNameA = m.HomeTeam, teamNameB = m.AwayTeam, scoreTeamA = m.HomeScore, scoreTeamB = m.AwayScore,
                matchDate = m.MatchDateTime, stadiumName = d?.Stadium, description = d?.Description,
                goals = d?.Goals.OrderBy(g => g.Minute).ToList() ?? [],
                lineupTeamA = d?.Lineup?.Home?.Starting ?? [], lineupTeamB = d?.Lineup?.Away?.Starting ?? []
            });
        });
        // A scorer as the goals know him: name, team of his latest goal, goals scored (own goals left out).
        app.MapGet("/api/players/{id:int}", (int id) =>
        {
            var goals = c.MatchDetails.SelectMany(d => d.Goals.Where(g => g.PlayerId == id).Select(g => (d.MatchId, Goal: g))).ToList();
            if (goals.Count == 0) return Results.NotFound();
            var (matchId, last) = goals[^1];
            var match = c.Matches.FirstOrDefault(m => m.Id == matchId);
            return Results.Ok(new { id, name = last.PlayerName, teamName = last.Team == "away" ? match?.AwayTeam : match?.HomeTeam,
                goals = goals.Count(g => !g.Goal.IsOwnGoal) });
        });
        // The teams the notification settings' team picker lists.
        app.MapGet("/api/teams", () => c.Teams);
        app.MapGet("/api/standings/{id:int}", (int id) =>
            c.Standings.FirstOrDefault(g => g.Id == id) is { } g ? Results.Ok(g with { Rows = g.Rows.OrderBy(r => r.Order).ToList() }) : Results.NotFound());
        app.MapGet("/api/player-rankings/{id:int}", (int id) =>
            c.PlayerRankings.FirstOrDefault(g => g.Id == id) is { } g ? Results.Ok(g with { Rows = g.Rows.OrderBy(r => r.Order).ToList() }) : Results.NotFound());

        // ── Search: channels (outside locked categories) and matches whose names contain the query.
        app.MapGet("/api/search", (string? q) =>
        {
            q = q?.Trim() ?? "";
            if (q.Length == 0) return new SearchResultDto([], []);
            bool Has(string? s) => s?.Contains(q, StringComparison.OrdinalIgnoreCase) == true;
            return new SearchResultDto(
                c.Channels.Where(x => !Locked(x.CategoryId) && Has(x.Name)).Select(x => new ChannelDto(x.Id, x.Name, x.LogoUrl)).ToList(),
                c.Matches.Where(m => Has(m.HomeTeam) || Has(m.AwayTeam) || Has(m.Competition)).ToList());
        });

        // ── Social streams, live ones first.
        app.MapGet("/api/social-streams", (string? platform) => c.SocialStreams
            .Where(s => platform is null || s.Platform.Equals(platform, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(s => s.IsLive).ThenByDescending(s => s.ViewerCount)
            .Select(s => new { s.Id, s.Title, s.AuthorName, s.AuthorAvatar, s.ThumbnailUrl, s.Platform, s.StreamUrl, s.SourceUrl, s.Category, s.ViewerCount, s.IsLive }));

        // ── Reports
        app.MapPost("/api/channels/{id:int}/report", (int id, string? deviceId) =>
        {
            if (c.Channels.All(x => x.Id != id)) return Results.NotFound();
            reports.Enqueue(new Report(id, deviceId, DateTime.UtcNow));
            return Results.NoContent();
        });
        app.MapGet("/api/reports", () => reports.ToArray());

        // ── Quran audio API (the shape of the public Quran audio service the app reads).
        app.MapGet("/api/quran/reciters", () => Results.Text(new JsonObject { ["reciters"] = quran["reciters"]!.DeepClone() }.ToJsonString(), "application/json"));
        app.MapGet("/api/quran/suwar", () => Results.Text(new JsonObject { ["suwar"] = quran["suwar"]!.DeepClone() }.ToJsonString(), "application/json"));

        // ── Play tokens (shared contract): issued in memory, resolved to the content's sources.
        app.MapPost("/api/play/token", (TokenRequest body) =>
        {
            if (Content(body.ContentType, body.ContentId) is null) return Results.NotFound();
            var token = Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();
            tokens[token] = new IssuedToken(body.ContentType, body.ContentId, body.DeviceId, DateTime.UtcNow.AddSeconds(TokenSeconds));
            return Results.Ok(new PlayTokenResponseDto(token, TokenSeconds));
        });
        app.MapPost("/api/play/resolve", (ResolveRequest body) =>
        {
            if (!tokens.TryGetValue(body.Token ?? "", out var t) || t.ExpiresAt < DateTime.UtcNow
                || (t.DeviceId != null && body.DeviceId != null && t.DeviceId != body.DeviceId)
                || Content(t.ContentType, t.ContentId) is not { } content)
                return Results.NotFound();
            var start = content.Seekable && progress.TryGetValue((t.DeviceId ?? body.DeviceId ?? "", t.ContentType, t.ContentId), out var p)
                ? p.PositionSeconds : 0;
            var ad = c.PreRoll.FirstOrDefault(a => a.ContentType == t.ContentType && a.ContentId == t.ContentId);
            return Results.Ok(new StreamResolveResultDto(ad != null, ad?.UnitCode,
                new PlayRequestDto(content.Title, content.Seekable, start, t.ContentType, t.ContentId, content.Sources)));
        });

        // ── Watch progress (shared contract), per device.
        app.MapGet("/api/progress/{contentType}", (string contentType, string? ids, string? deviceId) =>
            (ids ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.TryParse(s, out var id) ? id : 0).Distinct()
                .Select(id => progress.GetValueOrDefault((deviceId ?? "", contentType, id))).OfType<WatchProgressDto>());
        app.MapGet("/api/progress/{contentType}/{id:int}", (string contentType, int id, string? deviceId) =>
            progress.TryGetValue((deviceId ?? "", contentType, id), out var p) ? Results.Ok(p) : Results.NotFound());
        app.MapPut("/api/progress/{contentType}/{id:int}", (string contentType, int id, string? deviceId, WatchProgressUpsertDto body) =>
        {
            progress[(deviceId ?? "", contentType, id)] =
                new WatchProgressDto(contentType, id, body.PositionSeconds, body.DurationSeconds, DateTime.UtcNow);
            return Results.NoContent();
        });

        // ── Media the seed points at: HLS playlists ("master": two audio renditions) and segments, mp4, mp3, vtt, png.
        // "gone/..." is a dead link.
        app.MapGet("/media/{**path}", (string path) =>
        {
            if (path.StartsWith("gone/")) return Results.NotFound();
            var name = Path.GetFileNameWithoutExtension(path);
            // The response is built from the extension and file name alone, so a path is served
            // without any file behind it.
            return Path.GetExtension(path) switch
            {
                ".m3u8" when name == "master" => Results.Text("#EXTM3U\n" +
                    "#EXT-X-MEDIA:TYPE=AUDIO,GROUP-ID=\"aud\",LANGUAGE=\"ar\",NAME=\"العربية\",DEFAULT=YES,URI=\"master-ar.m3u8\"\n" +
                    "#EXT-X-MEDIA:TYPE=AUDIO,GROUP-ID=\"aud\",LANGUAGE=\"en\",NAME=\"English\",URI=\"master-en.m3u8\"\n" +
                    "#EXT-X-STREAM-INF:BANDWIDTH=800000,AUDIO=\"aud\"\nmaster-video.m3u8\n", "application/vnd.apple.mpegurl"),
                ".m3u8" => Results.Text("#EXTM3U\n#EXT-X-VERSION:3\n#EXT-X-TARGETDURATION:4\n#EXT-X-MEDIA-SEQUENCE:0\n" +
                    $"#EXTINF:4.0,\n{name}-0.ts\n#EXTINF:4.0,\n{name}-1.ts\n" + (path.StartsWith("live/") ? "" : "#EXT-X-ENDLIST\n"),
                    "application/vnd.apple.mpegurl"),
                ".ts" => Results.Bytes(Enumerable.Range(0, 8 * 188).Select(i => (i % 188) switch
                    { 0 => (byte)0x47, 1 => (byte)0x1F, 2 => (byte)0xFF, 3 => (byte)0x10, _ => (byte)0xFF }).ToArray(), "video/mp2t"),
                ".mp4" => Results.Bytes([0, 0, 0, 0x18, .. "ftypisom"u8, 0, 0, 2, 0, .. "isommp41"u8, 0, 0, 0, 8, .. "mdat"u8], "video/mp4"),
                // Silent MPEG-1 Layer III frames (128 kbit/s, 44.1 kHz, 417 bytes each).
                ".mp3" => Results.Bytes(Enumerable.Range(0, 20).SelectMany(_ => new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.Concat(new byte[413])).ToArray(), "audio/mpeg"),
                ".vtt" => Results.Text("WEBVTT\n\n00:00:00.000 --> 00:00:04.000\nAlveRex\n", "text/vtt"),
                ".png" => Results.Bytes(Convert.FromBase64String(
                    "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="), "image/png"),
                _ => Results.NotFound()
            };
        });
    }
}
