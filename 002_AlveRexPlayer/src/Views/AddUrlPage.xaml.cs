using AlveRex.Player.Services;

namespace AlveRex.Player.Views;

/// <summary>
/// Adds a saved link (title, URL, optional user agent) to the store and returns to the list.
/// </summary>
public partial class AddUrlPage : ContentPage
{
    private readonly SavedUrlsStore _store;

    public AddUrlPage(SavedUrlsStore store)
    {
        InitializeComponent();
        _store = store;
    }

    private async void OnSaveClicked(object? sender, EventArgs e)
    {
        var url = UrlEntry.Text?.Trim() ?? string.Empty;
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            ErrorLabel.Text = "الرابط غير صالح";
            ErrorLabel.IsVisible = true;
            return;
        }
        // A blank title falls back to the link's host so the list never shows an empty row.
        var title = string.IsNullOrWhiteSpace(TitleEntry.Text) ? uri.Host : TitleEntry.Text.Trim();
        var userAgent = string.IsNullOrWhiteSpace(UserAgentEntry.Text) ? null : UserAgentEntry.Text.Trim();
        await _store.AddAsync(title, url, userAgent);
        await Shell.Current.GoToAsync("..");
    }
}
