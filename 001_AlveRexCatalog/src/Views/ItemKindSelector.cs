using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog.Views;

/// <summary>
/// Picks a section item's cell by its Kind: categories (Category, InfoGrid), posters (Movie,
/// Series, InfoPoster), channels, and the plain item cell for every other kind.
/// </summary>
public class ItemKindSelector : DataTemplateSelector
{
    public DataTemplate? CategoryTemplate { get; set; }
    public DataTemplate? PosterTemplate { get; set; }
    public DataTemplate? ChannelTemplate { get; set; }
    public DataTemplate? ItemTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) =>
        (item as SectionItemVm)?.Kind switch
        {
            "Category" or "InfoGrid" => CategoryTemplate,
            "Movie" or "Series" or "InfoPoster" => PosterTemplate,
            "Channel" => ChannelTemplate,
            _ => ItemTemplate
        } ?? ItemTemplate;
}
