/*
 * Shows one series' detail page, bound to an injected view model. Shell navigation passes an "id"
 * query value through ApplyQueryAttributes into SeriesId, which stores it on the view model and
 * starts a load off the UI thread. Scrolling the episode list switches whether the header bar
 * takes touches, and the back, menu and search handlers navigate or log.
 */
using AlveRex.Catalog.Services;
using AlveRex.Catalog.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlveRex.Catalog
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeriesDetailPage : ContentPage, IQueryAttributable
    {
        private readonly SeriesDetailViewModel _viewModel;

        public SeriesDetailPage(SeriesDetailViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

            BindingContext = _viewModel;
            Title = _viewModel.SeriesTitle;

            Shell.SetTabBarIsVisible(this, false);

            EpisodesCollectionView.Scrolled += OnEpisodesScrolled;
            SeasonsCollectionView.ItemTemplate = new DataTemplate(new SeasonTemplateScope(this).LoadDataTemplate);
        }

        public string SeriesId
        {
            get => _viewModel.SeriesId == 0 ? "" : _viewModel.SeriesId.ToString();
            set
            {
                // Comparing with the current text skips a reload for the same id, such as "42"
                // after "42"; a non-numeric value stores 0 but still starts a load.
                if (SeriesId != value)
                {
                    _viewModel.SeriesId = int.TryParse(value, out var id) ? id : 0;
                    // The load runs on a thread-pool task that is not awaited, so its exceptions
                    // are not observed here.
                    if (!string.IsNullOrWhiteSpace(value))
                        _ = Task.Run(() => _viewModel.LoadCommand.ExecuteAsync(null));
                }
            }
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // Only the "id" key is read; a null value becomes an empty string, which resets the id
            // to 0 without loading.
            if (query != null && query.TryGetValue("id", out var id))
                SeriesId = id?.ToString() ?? string.Empty;
        }

        private void OnEpisodesScrolled(object? sender, ItemsViewScrolledEventArgs e)
        {
            var firstVisibleIndex = e.FirstVisibleItemIndex;

            // Scrolling forward lets the header accept input, scrolling back lets touches pass
            // through it, and an unchanged index leaves it as it is.
            if (firstVisibleIndex > _lastFirstVisibleIndex)
                HeaderBar.InputTransparent = false;
            else if (firstVisibleIndex < _lastFirstVisibleIndex)
                HeaderBar.InputTransparent = true;

            _lastFirstVisibleIndex = firstVisibleIndex;
        }

        /// <summary>
        /// Starts at 0 and holds the previous first visible index for the next comparison.
        /// </summary>
        private int _lastFirstVisibleIndex;

        private async void OnBackClicked(object? sender, EventArgs e)
        {
            try
            {
                await Navigation.PopAsync();
            }
            catch
            {
                // If popping the navigation stack throws, this absolute Shell route is used
                // instead.
                await Shell.Current.GoToAsync("//home");
            }
        }

        private void OnMenuClicked(object? sender, TappedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("🍔 Menu clicked");
        }

        private void OnSearchIconClicked(object? sender, TappedEventArgs e)
        {
            // The navigation task is discarded, so a failure here is not awaited or caught.
            _ = Shell.Current.GoToAsync("//search");
        }
    }
}
