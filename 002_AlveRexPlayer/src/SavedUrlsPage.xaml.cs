/*
 * Lists saved stream entries and lets the user open, add or delete them. Each time the page
 * appears it starts an ad pre-roll warm-up, then reloads the entries from the store into the
 * observable collection that the list view is bound to. On its first appearance only, it fetches
 * the latest settings and checks for an update: a forced update opens a modal page, and any other
 * update shows the banner. Tapping an entry passes its details to the main page, and deleting
 * updates the list before the store.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AlveRex.Player.Services;
using AlveRex.Player.Views;
using AlveRex.Shared.Dtos;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace AlveRex.Player;

public partial class SavedUrlsPage : ContentPage
{
    private readonly SavedUrlsStore _store;
    private readonly PlayerAdsService _adsService;
    private readonly IPlayerAdService _adPlayer;
    private readonly PlayerGeneralSettingsService _settingsService;
    private readonly PlayerUpdateService _updateService;
    /// <summary>
    /// Makes the update check run only once for each page instance, even though OnAppearing fires
    /// again after returning from other pages or modals.
    /// </summary>
    private bool _updateChecked;
    private readonly ObservableCollection<SavedStreamEntry> _entries = new();

    public SavedUrlsPage(
        SavedUrlsStore store,
        PlayerAdsService adsService,
        IPlayerAdService adPlayer,
        PlayerGeneralSettingsService settingsService,
        PlayerUpdateService updateService)
    {
        InitializeComponent();
        _store = store;
        _adsService = adsService;
        _adPlayer = adPlayer;
        _settingsService = settingsService;
        _updateService = updateService;
        EntriesList.ItemsSource = _entries;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Not awaited, so the warm-up runs alongside the rest of OnAppearing and does not delay
        // loading the list.
        _adsService.WarmUpPreRollAsync(_adPlayer);
        if (!_updateChecked)
        {
            // Set before the first await, so an appearance that fires while the settings fetch is
            // still pending does not start a second check.
            _updateChecked = true;

            var settings = await _settingsService.FetchLatestSettingsAsync();
            var info = _updateService.CheckForUpdate(settings);

            if (info != null)
            {
                if (info.IsForced)
                {
                    var forcedPage = new ForcedUpdatePage();
                    forcedPage.Show(info);
                    await Navigation.PushModalAsync(forcedPage, false);
                }
                else
                {
                    UpdateBanner.ShowUpdate(info);
                }
            }
        }

        // Cleared after the load, so returning from AddUrlPage (or an overlapping appearance) shows
        // the store's current list without duplicates.
        var list = await _store.LoadAsync();
        _entries.Clear();
        foreach (var e in list) _entries.Add(e);

        EmptyLabel.IsVisible = _entries.Count == 0;
    }

    private async void OnAddClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("AddUrlPage");
    }

    private async void OnPrivacyPolicyClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("PrivacyPolicyPage");
    }

    private async void OnEntryTapped(object sender, TappedEventArgs e)
    {
        if ((sender as BindableObject)?.BindingContext is SavedStreamEntry entry)
        {
            // The "//" prefix is an absolute Shell route, so it switches to MainPage rather than
            // pushing onto this page's stack.
            await Shell.Current.GoToAsync("//MainPage", new Dictionary<string, object>
            {
                ["title"] = entry.Title,
                ["url"] = entry.Url,
                ["userAgent"] = entry.UserAgent ?? string.Empty,
            });
        }
    }

    private async void OnDeleteClicked(object sender, EventArgs e)
    {
        if ((sender as BindableObject)?.BindingContext is SavedStreamEntry entry)
        {
            // The entry leaves the UI before the store call finishes, so the list updates
            // immediately. If RemoveAsync throws, the entry stays hidden until the next
            // OnAppearing reload.
            _entries.Remove(entry);
            EmptyLabel.IsVisible = _entries.Count == 0;
            await _store.RemoveAsync(entry.Id);
        }
    }
}
