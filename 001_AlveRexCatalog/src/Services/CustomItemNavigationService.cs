using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog.Services;

/// <summary>Hands the tapped custom item (one with a body) to the custom item detail page.</summary>
public class CustomItemNavigationService
{
    public SectionItemVm? Pending { get; set; }
}
