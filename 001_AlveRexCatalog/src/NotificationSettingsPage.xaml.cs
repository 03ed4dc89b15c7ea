using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

/// <summary>The notification settings tab: switches, match mode and the picked teams count.</summary>
public partial class NotificationSettingsPage : ContentPage
{
    private readonly NotificationSettingsViewModel _viewModel;

    public NotificationSettingsPage(NotificationSettingsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
        BindMatchMode();
    }

    /// <summary>The mode picker lists the modes in MatchNotificationMode order.</summary>
    private void BindMatchMode()
    {
        MatchModePicker.SelectedIndex = (int)_viewModel.MatchMode;
        MatchModePicker.SelectedIndexChanged += (_, _) => _viewModel.MatchMode = (Services.MatchNotificationMode)MatchModePicker.SelectedIndex;
    }

    /// <summary>Back from the team picker, the count follows the new choice.</summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        _viewModel.RefreshSelectedTeamsCount();
    }
}
