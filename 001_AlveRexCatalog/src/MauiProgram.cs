using System.Net.Http.Headers;
using AlveRex.Catalog.Pages;
using AlveRex.Catalog.Services;
using AlveRex.Catalog.ViewModels;
using AlveRex.Shared;
using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;

namespace AlveRex.Catalog;

/// <summary>
/// The catalog's start: one HttpClient on ApiConstants.BaseUrl (with the API key header when one is
/// set) shared by the services, the view models and the pages. Services is the built app's
/// provider, read by pages and view models that XAML creates.
/// </summary>
public static class MauiProgram
{
    public static IServiceProvider Services { get; set; }

    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        // The toolkit's XML namespace must be known before any XAML is read.
        builder.UseMauiApp<App>().UseMauiCommunityToolkit();

        var http = new HttpClient { BaseAddress = new Uri(ApiConstants.BaseUrl) };
        if (!string.IsNullOrEmpty(ApiConstants.ApiKeyValue))
            http.DefaultRequestHeaders.Add("X-Api-Key", ApiConstants.ApiKeyValue);
        var s = builder.Services;
        s.AddSingleton(http);
        s.AddSingleton<ApiService>().AddSingleton<WatchProgressService>().AddSingleton<SearchService>()
         .AddSingleton<SocialStreamsService>().AddSingleton<QuranApiService>().AddSingleton<ReportService>()
         .AddSingleton<GeneralSettingsService>().AddSingleton<PlayerLauncher>().AddSingleton<IMatchDetailsService, MatchDetailsService>()
         .AddSingleton<ApiCacheService>().AddSingleton<CategoryUnlockService>().AddSingleton<NotificationPreferencesService>()
         .AddSingleton<SectionNavigationService>().AddSingleton<CustomItemNavigationService>();

        s.AddTransient<SectionItemsViewModel>().AddTransient<SearchViewModel>().AddTransient<SeriesDetailViewModel>()
         .AddTransient<NewsListViewModel>().AddTransient<NewsDetailViewModel>().AddTransient<PlayerRankingViewModel>()
         .AddTransient<QuranRecitersViewModel>().AddTransient<QuranSurahsViewModel>().AddTransient<SocialStreamsViewModel>()
         .AddTransient<NotificationSettingsViewModel>().AddTransient<MatchDetailViewModel>().AddTransient<CategoryViewModel>()
         .AddTransient<MovieDetailViewModel>().AddTransient<StandingsViewModel>().AddTransient<TeamPickerViewModel>()
         .AddTransient<PlayerDetailViewModel>();

        s.AddTransient<AppShell>().AddTransient<SeriesDetailPage>().AddTransient<SearchPage>().AddTransient<NewsListPage>()
         .AddTransient<NewsDetailPage>().AddTransient<QuranRecitersPage>().AddTransient<QuranSurahsPage>()
         .AddTransient<PlayerRankingPage>().AddTransient<SocialStreamsPage>().AddTransient<NotificationSettingsPage>()
         .AddTransient<TeamPickerPage>().AddTransient<CategoryPage>().AddTransient<MovieDetailPage>().AddTransient<StandingsPage>()
         .AddTransient<CustomItemDetailPage>().AddTransient<PlayerDetailPage>();

        var app = builder.Build();
        Services = app.Services;
        return app;
    }
}
