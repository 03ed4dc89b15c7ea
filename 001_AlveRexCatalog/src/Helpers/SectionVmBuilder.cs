using System.Text.Json;
using AlveRex.Catalog.ViewModels;
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog.Helpers;

/// <summary>
/// Turns a server section into the section the pages hand on. SettingsJson carries the title
/// ({"title": "..."}); Data is an array of items, each
/// {"id","title","imageUrl","subtitle","kind","contentType","contentId","isSeekable","isLocked",
/// "body","isUnderMaintenance","durationSeconds","videoUrl"} (camelCase, all but id optional).
/// An item with a contentType plays through a PlayRef; contentId defaults to the item id.
/// </summary>
public static class SectionVmBuilder
{
    public static SectionVm BuildSectionVm(SectionDto section)
    {
        var title = "";
        if (!string.IsNullOrWhiteSpace(section.SettingsJson))
        {
            using var settings = JsonDocument.Parse(section.SettingsJson);
            title = Str(settings.RootElement, "title") ?? "";
        }

        var items = new List<SectionItemVm>();
        // Data arrives as a JsonElement from the API; anything else is serialized to one first.
        var data = section.Data as JsonElement? ?? JsonSerializer.SerializeToElement(section.Data);
        if (data.ValueKind == JsonValueKind.Array)
        {
            foreach (var e in data.EnumerateArray())
            {
                var id = e.GetProperty("id").GetInt32();
                var contentType = Str(e, "contentType");
                var play = string.IsNullOrEmpty(contentType)
                    ? null
                    : new PlayRef(contentType, Int(e, "contentId") ?? id, Bool(e, "isSeekable"));
                items.Add(new SectionItemVm(id, Str(e, "title") ?? "", Str(e, "imageUrl"), Str(e, "subtitle"), play,
                    Str(e, "kind") ?? "", contentType, Bool(e, "isLocked"), Str(e, "body"),
                    Bool(e, "isUnderMaintenance"), Int(e, "durationSeconds") ?? 0, Str(e, "videoUrl")));
            }
        }
        return new SectionVm(section.Id, title, section.Type, items);
    }

    private static string? Str(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

    private static int? Int(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : null;

    private static bool Bool(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.True;
}
