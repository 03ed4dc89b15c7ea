/*
 * Shows a required update's version and release notes, blocks back navigation, and opens the
 * update link on click; the click does nothing until Show has stored the update info.
 */
using AlveRex.Player.Services;

namespace AlveRex.Player.Views;

public partial class ForcedUpdatePage : ContentPage
{
    private PlayerUpdateInfo? _updateInfo;

    public ForcedUpdatePage()
    {
        InitializeComponent();
    }

    public void Show(PlayerUpdateInfo updateInfo)
    {
        _updateInfo = updateInfo;
        VersionLabel.Text = updateInfo.VersionName;
        NotesLabel.Text = updateInfo.ReleaseNotes;
    }

    /// <summary>
    /// Returning true consumes the back press, so the page cannot be dismissed.
    /// </summary>
    protected override bool OnBackButtonPressed() => true;

    private async void OnUpdateClicked(object? sender, EventArgs e)
    {
        if (_updateInfo is null)
        {
            return;
        }
        try
        {
            await Launcher.Default.OpenAsync(_updateInfo.UpdateUri);
        }
        catch (Exception ex)
        {
            await DisplayAlert("تعذر فتح رابط التحديث", ex.Message, "حسنًا");
        }
    }
}
