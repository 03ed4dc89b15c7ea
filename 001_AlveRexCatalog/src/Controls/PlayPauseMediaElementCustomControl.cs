/*
 * Draws a black card with a centred play/pause glyph that mirrors IsPlaying. A tap flips
 * IsPlaying, and when playing turns on with a non-blank Source, the tap asks the PlayerLauncher
 * service to open that URL. Only the IsPlaying change callback writes the glyph text. A
 * TouchBehavior assigned through its bindable property is moved onto the card's Behaviors
 * collection.
 */
using AlveRex.Catalog.Services;
using CommunityToolkit.Maui.Behaviors;

namespace AlveRex.Catalog.Controls;

/// <summary>
/// A video card with a play/pause glyph. Tapping it toggles IsPlaying; playing opens Source in the
/// player app (PlayerLauncher), since no media element renders video inside the catalog.
/// TouchBehavior, when set, is attached to the card.
/// </summary>
public class PlayPauseMediaElementCustomControl : ContentView
{
    public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(PlayPauseMediaElementCustomControl));
    /// <summary>
    /// Fires only on a real change. The default false already matches the glyph's initial "▶", so
    /// nothing needs to run at start.
    /// </summary>
    public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(PlayPauseMediaElementCustomControl), false,
        propertyChanged: (b, _, n) => ((PlayPauseMediaElementCustomControl)b)._glyph.Text = (bool)n ? "⏸" : "▶");
    public static readonly BindableProperty TouchBehaviorProperty = BindableProperty.Create(nameof(TouchBehavior), typeof(TouchBehavior), typeof(PlayPauseMediaElementCustomControl),
        propertyChanged: (b, o, n) =>
        {
            var view = (PlayPauseMediaElementCustomControl)b;
            // The old behavior is removed before the new one is added, so this property keeps at
            // most one TouchBehavior attached. Setting null only detaches the old one.
            if (o is TouchBehavior old) view.Behaviors.Remove(old);
            if (n is TouchBehavior touch) view.Behaviors.Add(touch);
        });

    public string? Source { get => (string?)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public bool IsPlaying { get => (bool)GetValue(IsPlayingProperty); set => SetValue(IsPlayingProperty, value); }
    public TouchBehavior? TouchBehavior { get => (TouchBehavior?)GetValue(TouchBehaviorProperty); set => SetValue(TouchBehaviorProperty, value); }

    /// <summary>
    /// Created by a field initializer, so it exists before any IsPlaying change callback can reach
    /// it.
    /// </summary>
    private readonly Label _glyph = new() { Text = "▶", FontSize = 40, TextColor = Colors.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

    public PlayPauseMediaElementCustomControl()
    {
        Content = new Grid { BackgroundColor = Colors.Black, Children = { _glyph } };
        var tap = new TapGestureRecognizer();
        tap.Tapped += async (_, _) =>
        {
            // The toggle happens first, so a tap while playing only switches the glyph back to ▶
            // and launches nothing.
            IsPlaying = !IsPlaying;
            // PlayerLauncher is resolved from MauiProgram.Services at tap time. A blank Source
            // still flips IsPlaying but opens nothing.
            if (IsPlaying && !string.IsNullOrWhiteSpace(Source))
                await MauiProgram.Services.GetRequiredService<PlayerLauncher>().LaunchDirectUrlAsync("", Source);
        };
        GestureRecognizers.Add(tap);
    }
}
