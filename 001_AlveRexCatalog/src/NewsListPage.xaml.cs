using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>The news tab: the news list, loaded the first time it shows; a tap opens NewsDetailPage.</summary>
public partial class NewsListPage : ContentPage
{
    private readonly NewsListViewModel _viewModel;

    public NewsListPage(NewsListViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (_viewModel.Items.Count == 0) _viewModel.LoadCommand.Execute(null);
    }
}
