using AlveRex.Catalog.ViewModels;
using Microsoft.Maui.Controls;

namespace AlveRex.Catalog;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// Keeps a product row's CurrentIndex on its first visible card and, once per row, lets the
    /// row's previous/next commands scroll it.
    /// </summary>
    private void CollectionView_Scrolled(object? sender, ItemsViewScrolledEventArgs e)
    {
        if (sender is not CollectionView list || list.BindingContext is not ProductSectionViewModel section) return;
        section.CurrentIndex = e.FirstVisibleItemIndex;
        if (_scrollHooked.Add(section))
            section.ScrollRequested += (_, index) => list.ScrollTo(index, position: ScrollToPosition.Start);
    }

    private readonly HashSet<ProductSectionViewModel> _scrollHooked = new();

    private async void SearchResult_Tapped(object? sender, EventArgs e) => await Shell.Current.GoToAsync("//search");

    /// <summary>Opens the search tab with the typed text as its query.</summary>
    private async void SearchField_Completed(object? sender, EventArgs e)
    {
        var text = SearchField.Text;
        await Shell.Current.GoToAsync("//search");
        if (!string.IsNullOrWhiteSpace(text) && Shell.Current.CurrentPage?.BindingContext is SearchViewModel search)
            search.QueryText = text;
    }
}
