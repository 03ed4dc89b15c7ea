using AlveRex.Player.Views;

namespace AlveRex.Player;

/// <summary>
/// Saved links first, the player page at //MainPage, and the pages pushed from them by route.
/// </summary>
public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
        Routing.RegisterRoute(nameof(AddUrlPage), typeof(AddUrlPage));
        Routing.RegisterRoute(nameof(PrivacyPolicyPage), typeof(PrivacyPolicyPage));
        Routing.RegisterRoute(nameof(ReelsPage), typeof(ReelsPage));
        Routing.RegisterRoute(nameof(RadioPlayerPage), typeof(RadioPlayerPage));
    }
}
