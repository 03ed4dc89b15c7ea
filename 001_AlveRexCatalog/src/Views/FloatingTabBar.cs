/*
 * Renders the fixed tab list as equal-width labels in a rounded bar. The label whose route equals
 * ActiveRoute is bold, and tapping a label navigates to //route. Every ActiveRoute change rebuilds
 * the whole bar instead of restyling the existing labels.
 */
namespace AlveRex.Catalog.Views;

/// <summary>
/// A floating bar with the shell's main tabs (home, search); the tab named by ActiveRoute is
/// bold, and tapping a tab goes to its //route.
/// </summary>
public class FloatingTabBar : ContentView
{
    /// <summary>
    /// Routes are compared to ActiveRoute exactly and case-sensitively, so ActiveRoute must be
    /// "home" or "search" without slashes.
    /// </summary>
    private static readonly (string Route, string Title)[] Tabs = [("home", "الرئيسية"), ("search", "بحث")];

    public static readonly BindableProperty ActiveRouteProperty = BindableProperty.Create(nameof(ActiveRoute), typeof(string), typeof(FloatingTabBar), "",
        propertyChanged: (b, _, _) => ((FloatingTabBar)b).Build());

    public string ActiveRoute { get => (string)GetValue(ActiveRouteProperty); set => SetValue(ActiveRouteProperty, value); }

    public FloatingTabBar() => Build();

    private void Build()
    {
        var bar = new Grid { Padding = new Thickness(10, 8), BackgroundColor = Color.FromArgb("#E6101A2E") };
        for (var i = 0; i < Tabs.Length; i++)
        {
            var (route, title) = Tabs[i];
            var tab = new Label
            {
                Text = title,
                TextColor = Colors.White,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = route == ActiveRoute ? FontAttributes.Bold : FontAttributes.None
            };
            // The "//" prefix makes an absolute shell route, such as "//search". With no current
            // Shell nothing happens, and the navigation task is not awaited.
            tab.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Shell.Current?.GoToAsync("//" + route)) });
            // Adding one default column per tab makes the tabs share the width equally.
            bar.ColumnDefinitions.Add(new ColumnDefinition());
            bar.Add(tab, i);
        }
        Content = new Border { Content = bar, StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 22 } };
    }
}
