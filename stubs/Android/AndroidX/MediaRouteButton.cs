// Stands in for AndroidX.MediaRouter.App.MediaRouteButton: a click opens the route chooser, which lists the routes
// matching the button's selector. The stand-in device has no cast routes, so the chooser always comes up empty.
using Android.Content;
using AndroidX.MediaRouter.Media;

namespace AndroidX.MediaRouter.App;

/// <summary>The cast button; set up through CastButtonFactory.</summary>
public class MediaRouteButton(Context? context) : Android.Views.View(context)
{
    public MediaRouteSelector? RouteSelector { get; set; }

    /// <summary>Stand-in readout: the routes the chooser listed when last opened (none on this device).</summary>
    public IReadOnlyList<string>? LastChooserRoutes { get; private set; }

    public override bool PerformClick()
    {
        base.PerformClick();
        return ShowDialog();
    }

    /// <summary>Opens the chooser when a selector is set; false when the button was never set up.</summary>
    public bool ShowDialog()
    {
        if (RouteSelector is null) return false;
        LastChooserRoutes = [];
        Android.Util.Log.Info("MediaRouteButton", $"route chooser: no devices for {string.Join(",", RouteSelector.ControlCategories)}");
        return true;
    }
}
