/*
 * Reads playerId from the route query, hands it to the injected PlayerDetailViewModel and starts
 * its load.
 */
using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>A scorer (//PlayerDetailPage?playerId=): name, team and goals.</summary>
public partial class PlayerDetailPage : ContentPage, IQueryAttributable
{
    private readonly PlayerDetailViewModel _viewModel;

    public PlayerDetailPage(PlayerDetailViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Only the playerId key is read. A missing or non-numeric value leaves the page empty, and
        // the load runs unawaited.
        if (query.TryGetValue("playerId", out var id) && int.TryParse(id?.ToString(), out var playerId))
        {
            _viewModel.PlayerId = playerId;
            _viewModel.LoadCommand.Execute(null);
        }
    }
}
