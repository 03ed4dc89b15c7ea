using System.Windows.Input;
using AlveRex.Catalog.Models;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// A home section shown as a horizontal row of cards. CurrentIndex follows the row's first visible
/// card (MainPage's CollectionView_Scrolled); previous/next move it by one card and ask the row to
/// scroll there through ScrollRequested.
/// </summary>
public partial class ProductSectionViewModel : SectionViewModel
{
    public IReadOnlyList<Product> Products { get; }

    public int CurrentIndex { get; set; }

    /// <summary>Raised with the index of the card the row should bring to its start.</summary>
    public event EventHandler<int>? ScrollRequested;

    public ProductSectionViewModel(SectionVm section, ICommand itemTapped) : base(section, itemTapped) =>
        Products = section.Items.Select(i => new Product(i)).ToList();

    [RelayCommand]
    private void ScrollToPrevious() => ScrollTo(CurrentIndex - 1);

    [RelayCommand]
    private void ScrollToNext() => ScrollTo(CurrentIndex + 1);

    private void ScrollTo(int index)
    {
        // Stops at either end of the row; an empty row never scrolls.
        if (index < 0 || index >= Products.Count) return;
        CurrentIndex = index;
        ScrollRequested?.Invoke(this, index);
    }
}
