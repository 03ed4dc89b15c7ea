using AlveRex.Player.Views;
using Microsoft.Maui.Handlers;
using PlayerView = AndroidX.Media3.Ui.PlayerView;

namespace AlveRex.Player.Platforms.Android;

/// <summary>
/// Shows an ExoVideoView as a PlayerView bound to the view's engine. The page draws its own controls, so the
/// PlayerView's controller is off; on disconnect the PlayerView lets go of the player, which the engine keeps.
/// </summary>
public class ExoVideoViewHandler() : ViewHandler<ExoVideoView, object>(ViewMapper)
{
    protected override object CreatePlatformView()
        => new PlayerView(Platform.CurrentActivity) { Player = VirtualView.Engine.Player, UseController = false };

    protected override void DisconnectHandler(object platformView)
    {
        ((PlayerView)platformView).Player = null;
        base.DisconnectHandler(platformView);
    }
}
