using AlveRex.Catalog.Pages;

namespace AlveRex.Catalog;

/// <summary>
/// The catalog's shell: home, search, news, Quran, social streams and notification settings in the
/// flyout, and a route for every page the code opens with GoToAsync.
/// </summary>
public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
        foreach (var page in new[] { typeof(SectionItemsPage), typeof(CategoryPage), typeof(SeriesDetailPage), typeof(MovieDetailPage),
                     typeof(StandingsPage), typeof(PlayerRankingPage), typeof(CustomItemDetailPage), typeof(TeamPickerPage),
                     typeof(NewsDetailPage), typeof(QuranSurahsPage), typeof(MatchDetailPage) })
            Routing.RegisterRoute(page.Name, page);
    }
}
