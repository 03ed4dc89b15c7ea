using AlveRex.Catalog.Services;

namespace AlveRex.Catalog;

/// <summary>The custom item handed on by the section page (CustomItemNavigationService): its body.</summary>
public partial class CustomItemDetailPage : ContentPage
{
    public CustomItemDetailPage(CustomItemNavigationService navigation)
    {
        InitializeComponent();
        BindingContext = navigation.Pending;
    }
}
