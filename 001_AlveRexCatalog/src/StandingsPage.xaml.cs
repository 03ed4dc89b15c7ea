/*
 * Gives the route's title and numeric id to the injected StandingsViewModel, which is the page's
 * binding context, and starts loading the table.
 */
using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>A standings group (StandingsPage?id&amp;title): the table.</summary>
public partial class StandingsPage : ContentPage, IQueryAttributable
{
    private readonly StandingsViewModel _viewModel;

    public StandingsPage(StandingsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Title is set before the load starts, and the view model keeps a non-blank Title instead
        // of the group's name, so a passed title wins.
        if (query.TryGetValue("title", out var title)) _viewModel.Title = title?.ToString() ?? "";
        // A missing or unparsable id loads nothing.
        if (query.TryGetValue("id", out var id) && int.TryParse(id?.ToString(), out var groupId))
        {
            _viewModel.GroupId = groupId;
            _viewModel.LoadCommand.Execute(null);
        }
    }
}
