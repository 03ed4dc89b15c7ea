using AlveRex.Player.Services;
using AlveRex.Player.ViewModels;
using AlveRex.Shared.Dtos;
using Microsoft.Maui.ApplicationModel;

namespace AlveRex.Player;

/// <summary>
/// The player page's view model, its request from Shell navigation, the activity's bridges and the
/// pages it opens (radio for audio only, reels for reels and YouTube embeds).
/// </summary>
public partial class MainPage
{
    private readonly PlayerViewModel? _viewModel;

    public MainPage(PlayerViewModel viewModel) : this()
    {
        _viewModel = viewModel;
        BindingContext = viewModel;
        viewModel.AttachEngine(VideoView.Engine);
        ControlsHost.Content = BuildControlsOverlay();
        viewModel.AudioOnlyDetectedAsync = () =>
            Shell.Current.GoToAsync("RadioPlayerPage", new Dictionary<string, object> { ["Player"] = viewModel });
        viewModel.ReelsRequested += OpenReels;
        viewModel.YouTubeEmbedRequested += (videoId, title) =>
            OpenReels($"https://www.youtube.com/embed/{Uri.EscapeDataString(videoId)}?autoplay=1", title, string.Empty);

        PlayerControlBridge.TogglePlayPauseRequested = () => viewModel.TogglePlayPauseCommand.Execute(null);
        PlayerControlBridge.PlayRequested = viewModel.Resume;
        PlayerControlBridge.PauseRequested = viewModel.Pause;
        PlayerControlBridge.RewindRequested = () => viewModel.SeekBy(-10);
        PlayerControlBridge.FastForwardRequested = () => viewModel.SeekBy(10);
        PlayerControlBridge.ToggleControlsRequested = () => ControlsHost.IsVisible = !ControlsHost.IsVisible;
        PlayerControlBridge.AreControlsVisible = () => ControlsHost.IsVisible;
        PlayerLifecycleBridge.PauseRequested = viewModel.OnAppBackgrounded;
        PlayerLifecycleBridge.ResumeRequested = viewModel.OnAppForegrounded;
        PlayerLifecycleBridge.BackRequested = () => _ = LeavePlayerAsync();
    }

    /// <summary>
    /// Either a catalog token request ("tokenRequest") or a direct link (title, url, userAgent,
    /// referer, origin, audioOnly), from SavedUrlsPage or DeepLinkRouter. Cleared once taken so a
    /// return to this page does not start it again.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (_viewModel is null) return;
        string Text(string key) => query.TryGetValue(key, out var value) ? value?.ToString() ?? string.Empty : string.Empty;
        if (query.TryGetValue("tokenRequest", out var token) && token is TokenPlayRequestDto request)
        {
            EnterPlayerMode();
            _ = _viewModel.StartAsync(request);
        }
        else if (Text("url") is { Length: > 0 } url)
        {
            EnterPlayerMode();
            var audioOnly = query.TryGetValue("audioOnly", out var flag) && flag is true or "true" or "1";
            _ = _viewModel.StartAsync(Text("title"), url, Text("userAgent"), Text("referer"), Text("origin"), audioOnly);
        }
        query.Clear();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        EnterPlayerMode();
    }

    protected override bool OnBackButtonPressed()
    {
        _ = LeavePlayerAsync();
        return true;
    }

    private static void EnterPlayerMode()
    {
        if (Platform.CurrentActivity is MainActivity activity) activity.EnterPlayerMode();
    }

    /// <summary>
    /// Back from the player (or the radio page): playback stops and the saved links come back.
    /// </summary>
    private async Task LeavePlayerAsync()
    {
        _viewModel?.Stop();
        if (Platform.CurrentActivity is MainActivity activity) activity.ExitPlayerMode();
        await Shell.Current.GoToAsync("//SavedUrlsPage");
    }

    /// <summary>
    /// The renderer is paused while the web view plays the reels or the embed.
    /// </summary>
    private void OpenReels(string url, string title, string userAgent) => Dispatcher.Dispatch(() =>
    {
        _viewModel?.Pause();
        Shell.Current.GoToAsync("ReelsPage", new Dictionary<string, object>
        {
            ["url"] = url,
            ["title"] = title,
            ["userAgent"] = userAgent,
        });
    });
}
