using System.Windows.Input;
using AlveRex.Catalog.Models;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// A home section of video clips (server type "Videos"), each shown as a video card.
/// </summary>
public class OtherProductSectionViewModel : SectionViewModel
{
    public IReadOnlyList<ProductDataModel> DashboardItems { get; }

    public OtherProductSectionViewModel(SectionVm section, ICommand itemTapped) : base(section, itemTapped) =>
        DashboardItems = section.Items.Select(i => new ProductDataModel(i)).ToList();
}
