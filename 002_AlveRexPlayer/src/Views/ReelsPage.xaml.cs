namespace AlveRex.Player.Views;

/// <summary>
/// Shows a reels feed or a YouTube embed that the player cannot render itself, in a web view.
/// Takes url, title and userAgent from the query.
/// </summary>
public partial class ReelsPage : ContentPage, IQueryAttributable
{
    public ReelsPage()
    {
        InitializeComponent();
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (!query.TryGetValue("url", out var url) || url is not string address || address.Length == 0) return;
        TitleLabel.Text = query.TryGetValue("title", out var title) ? title as string : string.Empty;
        if (query.TryGetValue("userAgent", out var ua) && ua is string { Length: > 0 } userAgent)
            ReelsView.UserAgent = userAgent;
        ReelsView.Source = new UrlWebViewSource { Url = address };
    }

    private async void OnBackClicked(object? sender, EventArgs e) => await Shell.Current.GoToAsync("..");
}
