using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Android.Media;
using AndroidX.Media3.Common;
using AndroidX.Media3.ExoPlayer;
#if ANDROID
using AndroidX.Media3.Common.Text;
using AndroidX.Media3.ExoPlayer.Dash;
using AndroidX.Media3.ExoPlayer.TrackSelection;
#endif
using AndroidX.Media3.Ui;
using AndroidX.Media3.DataSource;
#if ANDROID
using Java.Security.Cert;
#endif
using Android.Net;
using AndroidX.AppCompat.App;
#if ANDROID
using AlveRex.Shared.Auth;
using AlveRex.Shared.Http;
using AlveRex.Shared.StreamMonitor;
using Google.Android.Material.Dialog;
#endif
using Android.Util;
using Android.Views;
using Android.Graphics;
#if ANDROID
using Java.Util;
#endif

namespace AlveRex.Player
{
    public partial class MainPage : ContentPage, IQueryAttributable
    {
        /// <summary>
        /// Partial with generated XAML code; the page also receives Shell navigation query
        /// parameters through IQueryAttributable.
        /// </summary>
        public MainPage()
        {
            // Must run first so the XAML-defined controls exist before anything touches them.
            InitializeComponent();
        }
    }
}
