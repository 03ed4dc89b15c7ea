// Stands in for CommunityToolkit.Maui.Behaviors.TouchBehavior (CommunityToolkit.Maui package): the
// pressed look of a view.
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>
/// While a pointer is pressed on the view, scales it by PressedScale and sets its opacity to
/// PressedOpacity; release or exit restores both.
/// </summary>
public class TouchBehavior : Behavior<VisualElement>
{
    /// <summary>
    /// Only the pressed scale and opacity are imitated, through a pointer gesture recognizer. The
    /// toolkit's TouchBehavior also offers commands, long press and hover states.
    /// </summary>
    public static readonly BindableProperty PressedScaleProperty = BindableProperty.Create(nameof(PressedScale), typeof(double), typeof(TouchBehavior), 1d);
    public static readonly BindableProperty PressedOpacityProperty = BindableProperty.Create(nameof(PressedOpacity), typeof(double), typeof(TouchBehavior), 1d);

    public double PressedScale { get => (double)GetValue(PressedScaleProperty); set => SetValue(PressedScaleProperty, value); }
    public double PressedOpacity { get => (double)GetValue(PressedOpacityProperty); set => SetValue(PressedOpacityProperty, value); }

    private readonly PointerGestureRecognizer _pointer = new();
    private VisualElement? _view;
    private double _scale = 1, _opacity = 1;

    public TouchBehavior()
    {
        _pointer.PointerPressed += (_, _) => Press();
        _pointer.PointerReleased += (_, _) => Release();
        _pointer.PointerExited += (_, _) => Release();
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        _view = bindable;
        if (bindable is View v) v.GestureRecognizers.Add(_pointer);
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        if (bindable is View v) v.GestureRecognizers.Remove(_pointer);
        _view = null;
        base.OnDetachingFrom(bindable);
    }

    private void Press()
    {
        if (_view is null) return;
        (_scale, _opacity) = (_view.Scale, _view.Opacity);
        _view.Scale = _scale * PressedScale;
        _view.Opacity = PressedOpacity;
    }

    private void Release()
    {
        if (_view is null) return;
        _view.Scale = _scale;
        _view.Opacity = _opacity;
    }
}
