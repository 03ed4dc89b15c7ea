using AndroidX.MediaRouter.App;
using AlveRex.Player.Services;
using AlveRex.Player.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System;
using System.Runtime.CompilerServices;
using static Microsoft.Maui.ApplicationModel.Permissions;
#if ANDROID
using Android.Content;
using Android.OS;
using AlveRex.Player.Platforms.Android.Activities;
#endif
namespace AlveRex.Player;
public partial class MainPage : ContentPage, IQueryAttributable
{
    private View BuildControlsOverlay()
    {
        var subtitlesBadge = new Label { Text = "CC", VerticalOptions = LayoutOptions.Center };
        subtitlesBadge.SetBinding(VisualElement.IsVisibleProperty, nameof(PlayerViewModel.HasSubtitles));

        var tracksButton = CreateCommandButton(nameof(PlayerViewModel.ToggleTracksMenuCommand));
        tracksButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PlayerViewModel.HasTrackChoices));

        var qualityButton = new Button { VerticalOptions = LayoutOptions.Center };
        qualityButton.SetBinding(Button.TextProperty, nameof(PlayerViewModel.CurrentQualityLabel));
        qualityButton.SetBinding(Button.CommandProperty, nameof(PlayerViewModel.ToggleQualityMenuCommand));

        var downloadButton = CreateCommandButton(nameof(PlayerViewModel.ToggleDownloadMenuCommand));
        downloadButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PlayerViewModel.CanDownload));
        downloadButton.Triggers.Add(CreateTrigger<ImageButton>(nameof(PlayerViewModel.IsDownloading), true, VisualElement.IsEnabledProperty, false));

        var downloadIndicator = new ActivityIndicator { WidthRequest = 24, HeightRequest = 24 };
        downloadIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(PlayerViewModel.IsDownloading));
        downloadIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(PlayerViewModel.IsDownloading));

        var castButton = CreateCommandButton(nameof(PlayerViewModel.CastCommand));
        var orientationButton = CreateCommandButton(nameof(PlayerViewModel.ToggleOrientationCommand));
        var pipButton = CreateCommandButton(nameof(PlayerViewModel.EnterPipCommand));

        var fullscreenButton = CreateCommandButton(nameof(PlayerViewModel.ToggleFullscreenCommand));
        fullscreenButton.SetBinding(ImageButton.SourceProperty, nameof(PlayerViewModel.FullscreenIconSource));

        var sourceButton = CreateCommandButton(nameof(PlayerViewModel.ToggleSourceMenuCommand));
        var playPauseButton = CreateCommandButton(nameof(PlayerViewModel.TogglePlayPauseCommand));
        playPauseButton.SetBinding(ImageButton.SourceProperty, nameof(PlayerViewModel.PlayPauseIconSource));

        var toolbar = new HorizontalStackLayout
        {
            Spacing = 8,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Start,
            Children =
            {
                playPauseButton, CreateCommandButton(nameof(PlayerViewModel.ToggleVolumePanelCommand)),
                CreateCommandButton(nameof(PlayerViewModel.ToggleSleepTimerMenuCommand)), subtitlesBadge, tracksButton, qualityButton, downloadButton, downloadIndicator,
                castButton, orientationButton, pipButton, fullscreenButton, sourceButton
            }
        };

        var banner = new BannerHost { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End };
        banner.SetBinding(VisualElement.IsVisibleProperty, nameof(PlayerViewModel.HasBanner));
        banner.SetBinding(BannerHost.AdUnitIdProperty, nameof(PlayerViewModel.BannerAdUnitId));

        var lockButton = CreateCommandButton(nameof(PlayerViewModel.ToggleLockCommand));
        lockButton.HorizontalOptions = LayoutOptions.Start;
        lockButton.VerticalOptions = LayoutOptions.Center;
        lockButton.Triggers.Add(CreateTrigger<ImageButton>(nameof(PlayerViewModel.IsLocked), true, VisualElement.OpacityProperty, 0.5));

        var popupBackdrop = new BoxView { Color = Colors.Black, Opacity = 0.4 };
        popupBackdrop.SetBinding(VisualElement.IsVisibleProperty, nameof(PlayerViewModel.IsAnyPopupOpen));
        var closeTap = new TapGestureRecognizer();
        closeTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(PlayerViewModel.CloseAllPopupsCommand));
        popupBackdrop.GestureRecognizers.Add(closeTap);

        var volumeSlider = new Slider { WidthRequest = 160, VerticalOptions = LayoutOptions.Center };
        volumeSlider.SetBinding(Slider.ValueProperty, nameof(PlayerViewModel.Volume));
        var volumeLabel = new Label { VerticalOptions = LayoutOptions.Center };
        volumeLabel.SetBinding(Label.TextProperty, new Binding(nameof(PlayerViewModel.Volume), stringFormat: "{0:P0}"));
        var muteButton = CreateCommandButton(nameof(PlayerViewModel.ToggleMuteCommand));
        muteButton.SetBinding(ImageButton.SourceProperty, nameof(PlayerViewModel.VolumeIconSource));
        var volumePanel = CreateMenu(nameof(PlayerViewModel.IsVolumePanelVisible),
            new HorizontalStackLayout { Spacing = 8, Children = { muteButton, volumeSlider, volumeLabel } });

        var sleepTimerMenu = CreateMenu(nameof(PlayerViewModel.IsSleepTimerMenuVisible), CreateList(nameof(PlayerViewModel.SleepTimerOptions)));
        var sourceMenu = CreateMenu(nameof(PlayerViewModel.IsSourceMenuVisible), CreateList(nameof(PlayerViewModel.SourceItems)));
        var downloadMenu = CreateMenu(nameof(PlayerViewModel.IsDownloadMenuVisible), CreateList(nameof(PlayerViewModel.DownloadQualityOptions)));

        var audioHeader = new Label { Text = "Audio", FontAttributes = FontAttributes.Bold };
        audioHeader.SetBinding(VisualElement.IsVisibleProperty, nameof(PlayerViewModel.HasAudioOptions));
        var audioList = CreateList(nameof(PlayerViewModel.AudioOptions));
        audioList.SetBinding(VisualElement.IsVisibleProperty, nameof(PlayerViewModel.HasAudioOptions));
        var textHeader = new Label { Text = "Subtitles", FontAttributes = FontAttributes.Bold };
        textHeader.SetBinding(VisualElement.IsVisibleProperty, nameof(PlayerViewModel.HasTextOptions));
        var textList = CreateList(nameof(PlayerViewModel.TextOptions));
        textList.SetBinding(VisualElement.IsVisibleProperty, nameof(PlayerViewModel.HasTextOptions));
        var tracksMenu = CreateMenu(nameof(PlayerViewModel.IsTracksMenuVisible),
            new VerticalStackLayout { Spacing = 4, Children = { audioHeader, audioList, textHeader, textList } });

        var qualityMenu = CreateMenu(nameof(PlayerViewModel.IsQualityMenuVisible), CreateList(nameof(PlayerViewModel.QualityOptions)));

        return new Grid
        {
            Children =
            {
                popupBackdrop, toolbar, lockButton, banner, volumePanel,
                sleepTimerMenu, sourceMenu, downloadMenu, tracksMenu, qualityMenu
            }
        };
    }

    private static ImageButton CreateCommandButton(string commandPath)
    {
        var button = new ImageButton { WidthRequest = 40, HeightRequest = 40, BackgroundColor = Colors.Transparent };
        button.SetBinding(ImageButton.CommandProperty, commandPath);
        return button;
    }

    private static Border CreateMenu(string visibilityPath, View content)
    {
        var menu = new Border
        {
            Padding = 12,
            BackgroundColor = Color.FromArgb("#CC000000"),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Content = content
        };
        menu.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
        return menu;
    }

    private static CollectionView CreateList(string itemsPath)
    {
        var list = new CollectionView { SelectionMode = SelectionMode.Single };
        list.SetBinding(ItemsView.ItemsSourceProperty, itemsPath);
        list.SelectionChanged += (_, e) => (list.BindingContext as PlayerViewModel)?.SelectOption(e.CurrentSelection.FirstOrDefault());
        return list;
    }

    private static DataTrigger CreateTrigger<T>(string path, object value, BindableProperty property, object setterValue)
    {
        var trigger = new DataTrigger(typeof(T)) { Binding = new Binding(path), Value = value };
        trigger.Setters.Add(new Setter { Property = property, Value = setterValue });
        return trigger;
    }

    /// <summary>
    /// Holds a BannerAdView of the bound ad unit, made anew when the unit changes so that its handler loads it.
    /// </summary>
    private sealed class BannerHost : ContentView
    {
        public static readonly BindableProperty AdUnitIdProperty =
            BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(BannerHost),
                propertyChanged: (host, _, id) => ((BannerHost)host).Content = new Views.BannerAdView { AdUnitId = (string)id });

        public string AdUnitId
        {
            get => (string)GetValue(AdUnitIdProperty);
            set => SetValue(AdUnitIdProperty, value);
        }
    }
}
