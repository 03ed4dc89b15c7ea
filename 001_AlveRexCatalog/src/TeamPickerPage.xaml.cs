using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>The team picker (TeamPickerPage): a tap picks or drops a team.</summary>
public partial class TeamPickerPage : ContentPage
{
    private readonly TeamPickerViewModel _viewModel;

    public TeamPickerPage(TeamPickerViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _viewModel.LoadCommand.Execute(null);
    }
}
