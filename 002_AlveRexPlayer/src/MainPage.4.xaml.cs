using System.Text.Json;
using System.Text.Json.Serialization;
using AlveRex.Shared;
using AlveRex.Shared.Services;
using MauiApplication = Android.App.Application;

#pragma warning disable SYSLIB0009

namespace AlveRex.Player
{
    public partial class MainPage : ContentPage, IQueryAttributable
    {
        bool alreadyBackPressed = false;
        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Re-raising the current slide lets listeners resync before playback resumes.
            AppObjects.VideoPlayerControl.CurrentSlideEvent?.Invoke(AppObjects.VideoPlayerControl.CurrentSlide);
            AppObjects.VideoPlayerControl.IsPlaying = true;
        }

        protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
        {
            base.OnNavigatedFrom(args);

            AppObjects.VideoPlayerControl.IsPlaying = false;
        }

        protected override void OnHandlerChanging(HandlerChangingEventArgs args)
        {
            base.OnHandlerChanging(args);
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            query.Remove("is-back");
            // Each navigation builds a fresh view model, shared by the page binding and the player
            // control.
            BindingContext = AppObjects.VideoPlayerControl.ViewModel = new MainViewModel();

            // A missing "master-id" marks playback as finished; a present one leaves it
            // unfinished.
            AppObjects.VideoPlayerControl.ViewModel.HasPlaybackFinished = !query.TryGetValue("master-id", out var routeContentId);
            // The id arrives as JSON text and is parsed as a JSON string; when "master-id" is
            // absent, the parse receives null.
            AppObjects.VideoPlayerControl.ViewModel.RouteId = JsonDocument.Parse(routeContentId as string).Deserialize<string>(JsonSerialization.Options);

            // For the LibVLC VOD player, playback is always unfinished, overriding the route-based
            // value.
            if (AppObjects.VideoPlayerControl.IsLibVLCPlayerVod)
                AppObjects.VideoPlayerControl.ViewModel.HasPlaybackFinished = false;
        }
    }
}
