using System.Collections.ObjectModel;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Models;
using AlveRex.Catalog.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// The home screen (MainPage): the server's "home" screen, each section built through
/// SectionVmBuilder and shown as a video section (type "Videos") or a row of cards. The XAML
/// creates it without arguments, so it takes its services from MauiProgram.Services.
/// </summary>
public partial class MainViewModel : ObservableObject
{
    private readonly ApiService _api;
    private readonly SectionNavigationService _navigation;

    [ObservableProperty] private string title = "الرئيسية";
    [ObservableProperty] private bool isBusy;

    public ObservableCollection<SectionViewModel> Sections { get; } = new BulkObservableCollection<SectionViewModel>();

    public MainViewModel() : this(MauiProgram.Services.GetRequiredService<ApiService>(),
        MauiProgram.Services.GetRequiredService<SectionNavigationService>())
    {
    }

    public MainViewModel(ApiService api, SectionNavigationService navigation)
    {
        _api = api;
        _navigation = navigation;
    }

    [RelayCommand]
    private async Task LoadAsync()
    {
        // A second load while one runs is ignored; a failed load keeps the sections shown.
        if (IsBusy) return;
        IsBusy = true;
        try
        {
            var screen = await _api.GetScreenAsync("home", DeviceIdProvider.Current);
            if (screen == null) return;
            if (!string.IsNullOrWhiteSpace(screen.Title)) Title = screen.Title;
            Sections.ReplaceAll(screen.Sections.Select(SectionVmBuilder.BuildSectionVm).Select(s => s.Type == "Videos"
                ? (SectionViewModel)new OtherProductSectionViewModel(s, ItemTappedCommand)
                : new ProductSectionViewModel(s, ItemTappedCommand)));
        }
        catch (Exception)
        {
            // الشبكة فشلت: الأقسام الحالية بتفضل زي ما هي
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// "Search" opens the search tab; a card opens its item the way the section page opens it
    /// (password, maintenance notice, detail page or player); a section title hands the section on
    /// to SectionItemsPage.
    /// </summary>
    [RelayCommand]
    private async Task ItemTappedAsync(object? parameter)
    {
        switch (parameter)
        {
            case "Search":
                await Shell.Current.GoToAsync("//search");
                break;
            case Product product:
                await MauiProgram.Services.GetRequiredService<SectionItemsViewModel>().OpenItemCommand.ExecuteAsync(product.Item);
                break;
            case SectionViewModel section:
                _navigation.Pending = section.Section;
                await Shell.Current.GoToAsync(nameof(SectionItemsPage));
                break;
        }
    }
}
