// Stands in for AndroidX.MediaRouter.Media.MediaRouteSelector (the control categories a route must support).
namespace AndroidX.MediaRouter.Media;

/// <summary>Which routes a chooser lists.</summary>
public sealed class MediaRouteSelector(params string[] controlCategories)
{
    public IList<string> ControlCategories { get; } = controlCategories;
}
