using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>The search tab (//search): channels and matches by name; a channel plays.</summary>
public partial class SearchPage : ContentPage
{
    private readonly SearchViewModel _viewModel;

    public SearchPage(SearchViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }
}
