// Stands in for the toolkit markup extension {toolkit:TouchBehaviorExt PressedScale=...} that the
// catalog's MainPage.xaml uses to give a control its TouchBehavior.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>Makes a TouchBehavior with the given pressed scale and opacity.</summary>
[AcceptEmptyServiceProvider]
public class TouchBehaviorExt : IMarkupExtension<TouchBehavior>
{
    public double PressedScale { get; set; } = 1;
    public double PressedOpacity { get; set; } = 1;

    public TouchBehavior ProvideValue(IServiceProvider serviceProvider) =>
        new() { PressedScale = PressedScale, PressedOpacity = PressedOpacity };

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
