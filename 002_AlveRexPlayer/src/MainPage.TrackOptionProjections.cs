using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Maui;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Dispatching;
using AlveRex.Player.Services;
#if ANDROID
using Android.Content;
using Android.Media;
using AndroidX.Media3.Common;
using AndroidX.Media3.Common.TrackSelection;
using AndroidX.Media3.Ui;
using AndroidX.Media3.ExoPlayer;
using AndroidX.Media3.ExoPlayer.Trackselection;
using AndroidX.Media3.ExoPlayer.Source;
using AndroidX.Media3.ExoPlayer.Hls;
using Android.OS;
using Android.Graphics.Drawables;
using Android.Runtime;
#endif

namespace AlveRex.Player;

public partial class MainPage : ContentPage, IQueryAttributable
{
    private sealed class TrackOptionProjections
    {
        private static (TrackOption Option, bool Found) WrapOption(TrackOption option)
        {
            return (option, true);
        }

        private static (string Label, bool Found) GetDisplayLabel(TrackOption option)
        {
            if (option is not null)
            {
                return (option.DisplayLabel, true);
            }
            return default;
        }

        private static object AsObject(TrackOption option)
        {
            return option;
        }
    }
}
