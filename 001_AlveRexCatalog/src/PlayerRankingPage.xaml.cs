using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>A player ranking group (PlayerRankingPage?id&amp;title): rank, player, team and value.</summary>
public partial class PlayerRankingPage : ContentPage, IQueryAttributable
{
    private readonly PlayerRankingViewModel _viewModel;

    public PlayerRankingPage(PlayerRankingViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("title", out var title)) _viewModel.GroupTitle = title?.ToString() ?? "";
        if (query.TryGetValue("id", out var id) && int.TryParse(id?.ToString(), out var groupId))
        {
            _viewModel.GroupId = groupId;
            _viewModel.LoadCommand.Execute(null);
        }
    }

    /// <summary>Leaving the page drops a load still under way.</summary>
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.CancelLoad();
    }
}
