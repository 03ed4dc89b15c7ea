using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>The Quran tab: reciters with a name filter; a tap opens the reciter&apos;s surahs.</summary>
public partial class QuranRecitersPage : ContentPage
{
    private readonly QuranRecitersViewModel _viewModel;

    public QuranRecitersPage(QuranRecitersViewModel viewModel)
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
