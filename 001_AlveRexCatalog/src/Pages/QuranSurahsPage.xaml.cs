/*
 * Takes the QuranReciterDto passed under the "Reciter" key, gives it to the injected
 * QuranSurahsViewModel and starts that view model's load.
 */
using AlveRex.Catalog.Services;
using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog.Pages;

/// <summary>A reciter's surahs (QuranSurahsPage with "Reciter"): name filter; a tap plays the surah.</summary>
public partial class QuranSurahsPage : ContentPage, IQueryAttributable
{
    private readonly QuranSurahsViewModel _viewModel;

    public QuranSurahsPage(QuranSurahsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The value must already be a QuranReciterDto object, as passed in a navigation parameter
        // dictionary. A string value or a missing key loads nothing.
        if (query.TryGetValue("Reciter", out var value) && value is QuranReciterDto reciter)
        {
            _viewModel.SetReciter(reciter);
            _viewModel.LoadCommand.Execute(null);
        }
    }
}
