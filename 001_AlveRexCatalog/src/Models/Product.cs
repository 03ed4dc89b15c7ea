using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog.Models;

/// <summary>
/// A section item as a product card shows it: image, name, subtitle as the rating line and the
/// duration (minutes) as the amount. Tapping the card opens Item.
/// </summary>
public record Product(SectionItemVm Item)
{
    public string? ImageUrl => Item.ImageUrl;

    public string Name => Item.Title;

    public string? Rating => Item.Subtitle;

    public string Amount => Item.DurationSeconds > 0 ? $"{Item.DurationSeconds / 60} د" : "";
}
