namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// A home section handed from one page to the next (SectionNavigationService.Pending): its id,
/// its title, its server type (Channels, Movies, Videos...) and its items in server order.
/// </summary>
public record SectionVm(int SectionId, string Title, string Type, List<SectionItemVm> Items);
