using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>The social streams tab: platform filter and the streams; a tap opens one in the player.</summary>
public partial class SocialStreamsPage : ContentPage
{
    private readonly SocialStreamsViewModel _viewModel;

    public SocialStreamsPage(SocialStreamsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (_viewModel.Streams.Count == 0) _viewModel.LoadCommand.Execute(null);
    }
}
