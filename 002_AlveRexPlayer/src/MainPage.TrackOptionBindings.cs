using AlveRex.Player.Services;
#if ANDROID
using AlveRex.Player.Services.Cast;
using AlveRex.Shared.Models;
using AlveRex.Player.ViewModels.Player;
#endif
using StackLayout = Microsoft.Maui.Controls.StackLayout;
using Application = Microsoft.Maui.Controls.Application;
using System.Timers;
using Microsoft.Maui.Controls.Shapes;
using Thickness = Microsoft.Maui.Thickness;
using Timer = System.Timers.Timer;
using Border = Microsoft.Maui.Controls.Border;
using CornerRadius = Microsoft.Maui.CornerRadius;
using Image = Microsoft.Maui.Controls.Image;
using Color = Microsoft.Maui.Graphics.Color;
using View = Microsoft.Maui.Controls.View;
using Grid = Microsoft.Maui.Controls.Grid;
using Button = Microsoft.Maui.Controls.Button;
using Label = Microsoft.Maui.Controls.Label;
using ActivityIndicator = Microsoft.Maui.Controls.ActivityIndicator;
using ContentPage = Microsoft.Maui.Controls.ContentPage;
using ImageButton = Microsoft.Maui.Controls.ImageButton;
using Slider = Microsoft.Maui.Controls.Slider;

namespace AlveRex.Player
{
    public partial class MainPage : ContentPage, IQueryAttributable
    {
        /// <summary>
        /// Each helper takes one TrackOption and returns the option, its label or a plain object.
        /// </summary>
        private sealed class TrackOptionBindings
        {
            /// <summary>
            /// The flag is always true, even for a null option, so the option itself is always
            /// treated as present.
            /// </summary>
            private static (TrackOption, bool) GetTrackOption(TrackOption option) { return (option, true); }
            /// <summary>
            /// A null option returns default, whose false flag marks no value, so DisplayLabel is
            /// never read on null.
            /// </summary>
            private static (string, bool) GetDisplayLabel(TrackOption option) { return option is null ? default : (option.DisplayLabel, true); }
            private static object ToObject(TrackOption option) { return option; }
        }
    }
}
