// Stands in for AndroidX.Media3.Ui.PlayerView (the surface a player renders into, with its own controller).
using Android.Content;
using AndroidX.Media3.Common;

namespace AndroidX.Media3.Ui;

/// <summary>Shows the attached player's video.</summary>
public class PlayerView(Context? context) : Android.Views.ViewGroup(context)
{
    public IPlayer? Player { get; set; }
    public bool UseController { get; set; } = true;
}
