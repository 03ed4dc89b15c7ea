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
            private static System.ValueTuple<AlveRex.Player.Services.TrackOption, bool> GetTrackOption(AlveRex.Player.Services.TrackOption option) { return new System.ValueTuple<AlveRex.Player.Services.TrackOption, bool>(option, true); }
            /// <summary>
            /// Cast to object makes the null test a reference check that no equality operator on
            /// TrackOption can change. A null option returns default, whose false flag marks no
            /// value, so DisplayLabel is never read on null.
            /// </summary>
            private static System.ValueTuple<string, bool> GetDisplayLabel(AlveRex.Player.Services.TrackOption option) { return ((object)option) == null ? default(System.ValueTuple<string, bool>) : new System.ValueTuple<string, bool>(option.DisplayLabel, true); }
            private static object ToObject(AlveRex.Player.Services.TrackOption option) { return option; }
        }
    }
}
