/*
 * Shows a section's items, grouped by kind, in a list built partly in XAML and partly in code. The
 * constructor loads the XAML, adds grouping to the XAML control named items, then has the nested
 * builder create a CollectionView and place it in ItemsHost. After that it sets the page's
 * BindingContext to a view model resolved from services and asks it to load. The code-built list
 * inherits that context, so its bindings resolve against the view model.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using AlveRex.Catalog.ViewModels;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.DataSource.Extensions;

using Syncfusion.Maui.ListView.Helpers;
using Syncfusion.Maui.ListView;

namespace AlveRex.Catalog;

public partial class SectionItemsPage : ContentPage
{


    public SectionItemsPage ()
	{
        InitializeComponent();

        // Must follow InitializeComponent, because the items control only exists once the XAML has
        // loaded.
        grouping();

        // The items list (header notices, items, footer) is ItemsTemplateScopes' code form of the
        // page's template; the view model comes from the app's services and shows the pending section.
        ItemsHost.Content = (View)new ItemsTemplateScopes(this).LoadDataTemplate();
        var viewModel = MauiProgram.Services.GetRequiredService<SectionItemsViewModel>();
        BindingContext = viewModel;
        viewModel.LoadFromPending();

    }

    public void grouping()
    {

        // Groups by the Kind of each SectionItemVm. For example, items with kinds A, A and B form
        // two groups. Any object that is not a SectionItemVm gets a null key.
        items.DataSource.GroupDescriptors.Add(new GroupDescriptor()
        {

            PropertyName = "Kind",
            KeySelector = (object obj) =>
            {
                var item = obj as ViewModels.SectionItemVm;
                return item?.Kind;
            },

        });
    }

    private void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
    {

    }

    /// <summary>
    /// Builds the items list shown for a section: header with empty and
    /// no-search-results notices, the item list itself and a spacer footer.
    /// </summary>
    private sealed class ItemsTemplateScopes
    {
        private readonly SectionItemsPage _root;

        /// <summary>
        /// Keeps the page so resource lookups can search the page's own dictionary first.
        /// </summary>
        internal ItemsTemplateScopes(SectionItemsPage root)
        {
            _root = root;
        }

        internal object LoadDataTemplate()
        {
            var itemsList = new CollectionView
            {
                Margin = new Thickness(14, 0)
            };
            itemsList.SetBinding(ItemsView.ItemsSourceProperty, nameof(SectionItemsViewModel.Items));
            // If neither the page nor the application defines this key, the template ends up null.
            itemsList.ItemTemplate = FindResource("ItemKindSelector") as DataTemplate;
            // The view model's LayoutMode is turned into an items layout by the
            // ItemsLayoutConverter resource.
            itemsList.SetBinding(
                StructuredItemsView.ItemsLayoutProperty,
                new Binding(nameof(SectionItemsViewModel.LayoutMode), converter: FindResource("ItemsLayoutConverter") as IValueConverter));

            var header = new VerticalStackLayout
            {
                Spacing = 0
            };

            var emptyLabel = new Label
            {
                Text = "مفيش عناصر هنا لسه",
                TextColor = Colors.Gray,
                Padding = new Thickness(16, 20),
                HorizontalOptions = LayoutOptions.Center
            };
            // Both notices live in the header and are shown or hidden by view model flags, so they
            // appear above any items.
            emptyLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(SectionItemsViewModel.HasNothing));
            header.Children.Add(emptyLabel);

            var noResultsLabel = new Label
            {
                Text = "مفيش نتائج تطابق بحثك",
                TextColor = Colors.Gray,
                Padding = new Thickness(16, 20),
                HorizontalOptions = LayoutOptions.Center
            };
            noResultsLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(SectionItemsViewModel.HasNoSearchResults));
            header.Children.Add(noResultsLabel);

            itemsList.Header = header;
            // A transparent 140-unit footer leaves empty scroll space after the last item.
            itemsList.Footer = new BoxView
            {
                HeightRequest = 140,
                Color = Colors.Transparent
            };

            return itemsList;
        }

        private object? FindResource(string key)
        {
            if (_root.Resources.TryGetValue(key, out var value))
                return value;

            // Application.Current is checked first, since it can be null.
            if (Application.Current is not null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
