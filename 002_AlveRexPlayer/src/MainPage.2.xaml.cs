using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Android.Media;
using AndroidX.Media3.Common;
using AndroidX.Media3.ExoPlayer;
using AndroidX.Media3.Common.Text;
using AndroidX.Media3.ExoPlayer.Dash;
using AndroidX.Media3.ExoPlayer.TrackSelection;
using AndroidX.Media3.Ui;
using AndroidX.Media3.DataSource;
using Java.Security.Cert;
using Android.Net;
using AndroidX.AppCompat.App;
using AlveRex.Shared.Auth;
using AlveRex.Shared.Http;
using AlveRex.Shared.StreamMonitor;
using Google.Android.Material.Dialog;
using Android.Util;
using Android.Views;
using Android.Graphics;
using Java.Util;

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
