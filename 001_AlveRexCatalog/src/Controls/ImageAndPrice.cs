/*
 * Shows a bound rating string in one label prefixed with a star, and hides the whole view whenever
 * that string is null, empty or whitespace.
 */
namespace AlveRex.Catalog.Controls;

/// <summary>
/// A star glyph beside a short text (rating or status); hidden while the text is empty.
/// </summary>
public class ImageAndPrice : ContentView
{
    /// <summary>
    /// Runs on every StarRating change, so "4.5" makes the view visible and "" or "   " hides it
    /// again.
    /// </summary>
    public static readonly BindableProperty StarRatingProperty = BindableProperty.Create(nameof(StarRating), typeof(string), typeof(ImageAndPrice),
        propertyChanged: (b, _, n) => ((ImageAndPrice)b).IsVisible = !string.IsNullOrWhiteSpace(n as string));
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ImageAndPrice), Colors.Black);
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ImageAndPrice), 12d);

    public string? StarRating { get => (string?)GetValue(StarRatingProperty); set => SetValue(StarRatingProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

    public ImageAndPrice()
    {
        // StarRating defaults to null and its change callback has not run yet, so the view has to
        // start hidden here.
        IsVisible = false;
        var label = new Label();
        // The bindings use source: this, so the label follows this control's own properties
        // whatever its BindingContext is. A StarRating of "4.5" renders as "★ 4.5".
        label.SetBinding(Label.TextProperty, new Binding(nameof(StarRating), source: this, stringFormat: "★ {0}"));
        label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
        label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
        Content = label;
    }
}
