/*
 * Passes the route's title and numeric id to the injected MovieDetailViewModel, which is the
 * page's binding context, and starts loading the movie.
 */
using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>A movie (MovieDetailPage?id&amp;title): its details and the play button.</summary>
public partial class MovieDetailPage : ContentPage, IQueryAttributable
{
    private readonly MovieDetailViewModel _viewModel;

    public MovieDetailPage(MovieDetailViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The passed title shows at once. The load replaces it with the movie's own title when a
        // movie comes back.
        if (query.TryGetValue("title", out var title)) _viewModel.Title = title?.ToString() ?? "";
        // A missing or non-numeric id skips the load. The command is started without being
        // awaited.
        if (query.TryGetValue("id", out var id) && int.TryParse(id?.ToString(), out var movieId))
        {
            _viewModel.MovieId = movieId;
            _viewModel.LoadCommand.Execute(null);
        }
    }
}
