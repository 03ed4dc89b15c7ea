using AlveRex.Catalog.ViewModels;
using Microsoft.Maui.Controls;

namespace AlveRex.Catalog;

public partial class MainPage : ContentPage
{
    /// <summary>Keeps a product row's CurrentIndex on its first visible card.</summary>
    private void CollectionView_Scrolled(object? sender, ItemsViewScrolledEventArgs e)
    {
        if (sender is CollectionView { BindingContext: ProductSectionViewModel section }) section.CurrentIndex = e.FirstVisibleItemIndex;
    }

    /// <summary>Lets a product row's previous/next commands scroll the list that shows the row, while it shows it.</summary>
    private void CollectionView_BindingContextChanged(object? sender, EventArgs e)
    {
        if (sender is not CollectionView { BindingContext: ProductSectionViewModel section } list) return;
        void Scroll(object? _, int index)
        {
            if (list.BindingContext == section) list.ScrollTo(index, position: ScrollToPosition.Start);
            else section.ScrollRequested -= Scroll;
        }
        section.ScrollRequested += Scroll;
    }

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
