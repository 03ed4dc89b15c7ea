/*
 * Shows the update details passed to ShowUpdate, opens the update link with the system launcher
 * when the update action fires, and hides itself on request. For a forced update it hides the skip
 * buttons and stays visible after launching.
 */
using AlveRex.Player.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace AlveRex.Player.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UpdateBannerView : ContentView
{
    /// <summary>
    /// Set by ShowUpdate; until then the update click does nothing.
    /// </summary>
    private PlayerUpdateInfo? _updateInfo;

    public UpdateBannerView()
    {
        InitializeComponent();
    }

    public void ShowUpdate(PlayerUpdateInfo updateInfo)
    {
        _updateInfo = updateInfo;
        VersionLabel.Text = updateInfo.VersionName;
        NotesLabel.Text = updateInfo.ReleaseNotes;
        // A forced update hides both Later and Dismiss, so it cannot be skipped.
        LaterButton.IsVisible = !updateInfo.IsForced;
        DismissButton.IsVisible = !updateInfo.IsForced;
        IsVisible = true;
    }

    public void Hide()
    {
        IsVisible = false;
    }

    private async void OnUpdateClicked(object? sender, EventArgs e)
    {
        if (_updateInfo is null)
            return;

        try
        {
            await Launcher.Default.OpenAsync(_updateInfo.UpdateUri);
            // A forced update keeps the banner shown after the link opens.
            if (!_updateInfo.IsForced)
                Hide();
        }
        catch (Exception ex)
        {
            // A launch failure is shown in an alert on the first window's page, or dropped if
            // there is no such page.
            if (Application.Current?.Windows is { Count: > 0 } && Application.Current.Windows[0].Page is { } page)
            {
                await page.DisplayAlert("تعذر فتح رابط التحديث", ex.Message, "حسنًا");
            }
        }
    }

    private void OnLaterClicked(object? sender, EventArgs e)
    {
        Hide();
    }
}
