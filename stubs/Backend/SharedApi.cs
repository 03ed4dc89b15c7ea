// Stand-in backend: general settings, read by both apps.
using AlveRex.Shared.Dtos;

namespace AlveRex.Backend;

public static class SharedApi
{
    public static void Map(WebApplication app, Seed seed)
    {
        var settings = seed.Load<GeneralSettingsDto>("settings");
        app.MapGet("/api/settings/general", () => settings);
        // Lets a test or the host example switch maintenance and update fields on and off.
        app.MapPut("/api/settings/general", (GeneralSettingsDto body) => { settings = body; return Results.NoContent(); });
    }
}
