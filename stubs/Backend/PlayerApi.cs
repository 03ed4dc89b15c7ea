// Stand-in backend, player side: the active ads (seed/ads.json) and the live viewer heartbeat
// (kept in memory).
using System.Collections.Concurrent;
using AlveRex.Shared.Dtos;

namespace AlveRex.Backend;

public static class PlayerApi
{
    /// <summary>A device counts as watching while its last heartbeat is at most this old.</summary>
    private static readonly TimeSpan ViewerWindow = TimeSpan.FromSeconds(90);

    private record LiveHeartbeat(string ContentType, int ContentId, string DeviceId);

    public static void Map(WebApplication app, Seed seed)
    {
        var ads = seed.Load<ActiveAdsDto>("ads");
        // Active networks, their active units, active house ads and the active rules for the app.
        app.MapGet("/api/ads/active", (string? app) =>
        {
            var networks = ads.Networks.Where(n => n.IsActive).ToList();
            var units = ads.Units.Where(u => u.IsActive && networks.Any(n => n.Id == u.NetworkId)).ToList();
            var rules = ads.TriggerRules.Where(r => r.IsActive && units.Any(u => u.Id == r.AdUnitId)
                && (string.IsNullOrEmpty(app) || r.TargetApp.Equals(app, StringComparison.OrdinalIgnoreCase) || r.TargetApp.Equals("all", StringComparison.OrdinalIgnoreCase))).ToList();
            return new ActiveAdsDto(networks, units, ads.DirectAds.Where(d => d.IsActive).ToList(), rules);
        });

        // (contentType, contentId) -> deviceId -> last heartbeat.
        var viewers = new ConcurrentDictionary<(string, int), ConcurrentDictionary<string, DateTime>>();
        app.MapPost("/api/live/heartbeat", (LiveHeartbeat body) =>
        {
            if (string.IsNullOrWhiteSpace(body.ContentType) || string.IsNullOrWhiteSpace(body.DeviceId))
                return Results.BadRequest();
            viewers.GetOrAdd((body.ContentType.ToLowerInvariant(), body.ContentId), _ => new())[body.DeviceId] = DateTime.UtcNow;
            return Results.NoContent();
        });
        app.MapGet("/api/live/viewers/{contentType}/{id:int}", (string contentType, int id) =>
        {
            var since = DateTime.UtcNow - ViewerWindow;
            var count = viewers.TryGetValue((contentType.ToLowerInvariant(), id), out var devices) ? devices.Values.Count(t => t >= since) : 0;
            return Results.Ok(new { viewers = count });
        });
    }
}
