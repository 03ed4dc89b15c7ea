/*
 * Passes the route's title as FallbackTitle and its numeric id to the injected
 * NewsDetailViewModel, which is the page's binding context, then starts the view model's load.
 */
using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>One news item (NewsDetailPage?id&amp;title); the passed title shows until the detail loads.</summary>
public partial class NewsDetailPage : ContentPage, IQueryAttributable
{
    private readonly NewsDetailViewModel _viewModel;

    public NewsDetailPage(NewsDetailViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Unlike the other detail pages, which fall back to an empty Title, FallbackTitle can be
        // null here.
        if (query.TryGetValue("title", out var title)) _viewModel.FallbackTitle = title?.ToString();
        // Without a parsable id nothing loads. LoadCommand runs unawaited, so this method returns
        // before the news item arrives.
        if (query.TryGetValue("id", out var id) && int.TryParse(id?.ToString(), out var newsId))
        {
            _viewModel.NewsId = newsId;
            _viewModel.LoadCommand.Execute(null);
        }
    }
}
