using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog.Services;

/// <summary>Hands the tapped home section to the section items page without another server call.</summary>
public class SectionNavigationService
{
    public SectionVm? Pending { get; set; }
}
