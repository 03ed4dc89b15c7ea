/*
 * Wraps an Entry in a rounded border and exposes two events. EnterPressed is raised when the Entry
 * completes, and ResultsTapped when the control itself is tapped. Placeholder and text color flow
 * into the Entry by binding, and the requested Height goes to the border. The side margins are
 * recomputed from MinimalMargin and PositionX whenever either one changes. Text reads the Entry
 * directly.
 */
namespace AlveRex.Catalog.Controls;

/// <summary>
/// A rounded search field: Enter raises EnterPressed, and tapping the field raises ResultsTapped
/// (the home page opens the search tab for both). MinimalMargin and PositionX are its side margins.
/// </summary>
public class SearchControl : ContentView
{
    public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(SearchControl));
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SearchControl), Colors.Black);
    /// <summary>
    /// Hides VisualElement.Height with a settable value (36 by default) that is bound to the
    /// border's HeightRequest, rather than the read-only rendered height.
    /// </summary>
    public static new readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(double), typeof(SearchControl), 36d);
    public static readonly BindableProperty MinimalMarginProperty = BindableProperty.Create(nameof(MinimalMargin), typeof(double), typeof(SearchControl), 0d,
        propertyChanged: (b, _, _) => ((SearchControl)b).UpdateMargin());
    public static readonly BindableProperty PositionXProperty = BindableProperty.Create(nameof(PositionX), typeof(double), typeof(SearchControl), 0d,
        propertyChanged: (b, _, _) => ((SearchControl)b).UpdateMargin());

    public string? PlaceholderText { get => (string?)GetValue(PlaceholderTextProperty); set => SetValue(PlaceholderTextProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public new double Height { get => (double)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    public double MinimalMargin { get => (double)GetValue(MinimalMarginProperty); set => SetValue(MinimalMarginProperty, value); }
    public double PositionX { get => (double)GetValue(PositionXProperty); set => SetValue(PositionXProperty, value); }

    /// <summary>
    /// Returns an empty string rather than null when the Entry has no text.
    /// </summary>
    public string Text => _entry.Text ?? "";

    public event EventHandler? EnterPressed;
    public event EventHandler? ResultsTapped;

    private readonly Entry _entry = new();

    public SearchControl()
    {
        _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(PlaceholderText), source: this));
        _entry.SetBinding(Entry.TextColorProperty, new Binding(nameof(TextColor), source: this));
        // Completed is the Entry's return-key event, so pressing Enter raises EnterPressed with
        // this control as the sender.
        _entry.Completed += (_, _) => EnterPressed?.Invoke(this, EventArgs.Empty);
        var border = new Border { Content = _entry, Padding = new Thickness(12, 0), StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 18 } };
        border.SetBinding(HeightRequestProperty, new Binding(nameof(Height), source: this));
        Content = border;
        var tap = new TapGestureRecognizer();
        tap.Tapped += (_, _) => ResultsTapped?.Invoke(this, EventArgs.Empty);
        GestureRecognizers.Add(tap);
    }

    /// <summary>
    /// Both sides get the larger of the two values, and top and bottom get 8. For example,
    /// MinimalMargin 16 and PositionX 10 give Thickness(16, 8). This runs only from the two change
    /// callbacks, so if both stay at 0 this method never sets the margin.
    /// </summary>
    private void UpdateMargin() => Margin = new Thickness(Math.Max(MinimalMargin, PositionX), 8);
}
