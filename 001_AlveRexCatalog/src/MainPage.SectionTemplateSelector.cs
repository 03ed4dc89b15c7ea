/*
 * Chooses a data template for each section item by the item's view model type, and sets up the
 * main page from its markup.
 */
using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        // Builds the page's markup-defined elements, which must exist before any of them are used.
        InitializeComponent();
    }
}
public class SectionTemplateSelector : DataTemplateSelector
{
    public DataTemplate? ProductSectionTemplate { get; set; }
    public DataTemplate? OtherProductSectionTemplate { get; set; }
    public DataTemplate? BannerSectionTemplate { get; set; }  
    public DataTemplate? CategorySectionTemplate { get; set; }
    public DataTemplate? CouponSectionTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
    {
        // Any other item type, including a null item, returns null, as does a matching case whose
        // template property was never set.
        return item switch
        {
            ProductSectionViewModel => ProductSectionTemplate,
            OtherProductSectionViewModel => OtherProductSectionTemplate,          
            _ => null
        };
    }
}
