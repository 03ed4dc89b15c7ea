/*
 * Builds a fixed-size product card from four parts: a cropped image, a bold name limited to two
 * lines, a star rating line and an amount text. Each part is bound to one of this control's
 * bindable properties. Every binding uses source: this, so the card shows whatever the host binds
 * into those properties, independent of its BindingContext. The rating line is an ImageAndPrice,
 * so it disappears while StarRating is blank. A tap anywhere on the card is forwarded to Command
 * with CommandParameter through a bound TapGestureRecognizer.
 */
using System.Windows.Input;

namespace AlveRex.Catalog.Controls;

/// <summary>
/// A product card: image, name, rating line (with a star) and amount; tapping it runs Command with
/// CommandParameter.
/// </summary>
public class ProductCustomControl : ContentView
{
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ProductCustomControl));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ProductCustomControl));
    public static readonly BindableProperty ProductImageUrlProperty = BindableProperty.Create(nameof(ProductImageUrl), typeof(string), typeof(ProductCustomControl));
    public static readonly BindableProperty TextProductProperty = BindableProperty.Create(nameof(TextProduct), typeof(string), typeof(ProductCustomControl));
    public static readonly BindableProperty StarRatingProperty = BindableProperty.Create(nameof(StarRating), typeof(string), typeof(ProductCustomControl));
    public static readonly BindableProperty AmountProperty = BindableProperty.Create(nameof(Amount), typeof(string), typeof(ProductCustomControl));

    public ICommand? Command { get => (ICommand?)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object? CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public string? ProductImageUrl { get => (string?)GetValue(ProductImageUrlProperty); set => SetValue(ProductImageUrlProperty, value); }
    public string? TextProduct { get => (string?)GetValue(TextProductProperty); set => SetValue(TextProductProperty, value); }
    public string? StarRating { get => (string?)GetValue(StarRatingProperty); set => SetValue(StarRatingProperty, value); }
    public string? Amount { get => (string?)GetValue(AmountProperty); set => SetValue(AmountProperty, value); }

    public ProductCustomControl()
    {
        // AspectFill fills the 150×130 box and crops the overflow, so every card keeps the same
        // size whatever the poster's proportions are.
        var image = new Image { HeightRequest = 150, WidthRequest = 130, Aspect = Aspect.AspectFill };
        image.SetBinding(Image.SourceProperty, new Binding(nameof(ProductImageUrl), source: this));
        // The width matches the image, so a long name wraps under it and is cut after two lines.
        var name = new Label { TextColor = Colors.White, FontAttributes = FontAttributes.Bold, MaxLines = 2, WidthRequest = 130 };
        name.SetBinding(Label.TextProperty, new Binding(nameof(TextProduct), source: this));
        // ImageAndPrice hides itself while StarRating is blank, so a card without a rating loses
        // that row instead of showing a bare star.
        var rating = new ImageAndPrice { TextColor = Colors.White };
        rating.SetBinding(ImageAndPrice.StarRatingProperty, new Binding(nameof(StarRating), source: this));
        var amount = new Label { TextColor = Colors.White, FontSize = 12 };
        amount.SetBinding(Label.TextProperty, new Binding(nameof(Amount), source: this));
        Content = new VerticalStackLayout { Spacing = 4, Children = { image, name, rating, amount } };

        var tap = new TapGestureRecognizer();
        // Command and its parameter are bound rather than copied, so replacing them on the control
        // later also changes what a tap runs.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
        GestureRecognizers.Add(tap);
    }
}
