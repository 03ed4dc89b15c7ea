using AlveRex.Player.Platforms.Android;

namespace AlveRex.Player.Views;

/// <summary>
/// The video surface of the player page. Its engine is made on first use, for the current activity, and lives as
/// long as the view; ExoVideoViewHandler shows the engine's player.
/// </summary>
public class ExoVideoView : View
{
    private ExoPlayerEngine? _engine;

    public ExoPlayerEngine Engine => _engine ??= new ExoPlayerEngine(
        Platform.CurrentActivity ?? global::Android.App.Application.Context
        ?? throw new InvalidOperationException("No Android context: the application has not been created."));
}
