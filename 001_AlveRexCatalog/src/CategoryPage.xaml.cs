/*
 * Passes the CategoryPage route's title and numeric id to the injected CategoryViewModel, which is
 * also the page's binding context, and starts that view model's load.
 */
using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>A category (CategoryPage?id&amp;title): its channels, movies or series.</summary>
public partial class CategoryPage : ContentPage, IQueryAttributable
{
    private readonly CategoryViewModel _viewModel;

    public CategoryPage(CategoryViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("title", out var title)) _viewModel.Title = title?.ToString() ?? "";
        // A missing or non-numeric id leaves the category unloaded. LoadCommand is started but not
        // awaited, so the items arrive after this method returns.
        if (query.TryGetValue("id", out var id) && int.TryParse(id?.ToString(), out var categoryId))
        {
            _viewModel.CategoryId = categoryId;
            _viewModel.LoadCommand.Execute(null);
        }
    }
}
