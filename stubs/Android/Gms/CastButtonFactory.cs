// Stands in for Android.Gms.Cast.Framework.CastButtonFactory (gives a route button the cast selector).
using Android.Content;
using AndroidX.MediaRouter.App;

namespace Android.Gms.Cast.Framework;

public static class CastButtonFactory
{
    public static void SetUpMediaRouteButton(Context context, MediaRouteButton button)
        => button.RouteSelector = CastContext.GetSharedInstance(context).MergedSelector;
}
