using System.Runtime.CompilerServices;
using Microsoft.Maui.Handlers;
using AView = Android.Views.View;

namespace AlveRex.Player.Platforms.Android;

/// <summary>
/// The D-pad (TV remote) input layer: every tappable MAUI view (buttons, image buttons, views with a gesture
/// recognizer) gets a focusable native view, and is remembered as wired so MainActivity only seeds focus on these.
/// </summary>
public static class TvFocus
{
    private static readonly ConditionalWeakTable<AView, object> Wired = new();
    private static bool _registered;

    /// <summary>Adds the focus mapping to every view handler; repeated calls add nothing.</summary>
    public static void Register()
    {
        if (_registered) return;
        _registered = true;
        ViewHandler.ViewMapper.AppendToMapping(nameof(TvFocus), (handler, view) =>
        {
            if (handler.PlatformView is not AView platformView) return;
            if (view is not (IButton or IImageButton or View { GestureRecognizers.Count: > 0 })) return;
            platformView.Focusable = true;
            Wired.AddOrUpdate(platformView, nameof(TvFocus));
        });
    }

    public static bool IsWired(AView view) => Wired.TryGetValue(view, out _);
}
