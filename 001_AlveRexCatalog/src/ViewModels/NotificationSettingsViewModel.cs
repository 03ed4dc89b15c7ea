/*
 * Mirrors the notification preferences service as bindable properties and writes each user change
 * back to it. The constructor seeds state from the service, and each change hook starts the
 * matching save without awaiting it, so save failures are not observed here. The two derived flags
 * are re-raised whenever AllEnabled or MatchMode changes. SelectedTeamsCount is read from the
 * service only at construction or when RefreshSelectedTeamsCount is called.
 */
using System.Threading.Tasks;
using AlveRex.Catalog.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AlveRex.Catalog.ViewModels;

public partial class NotificationSettingsViewModel : ObservableObject
{
    private readonly NotificationPreferencesService _prefs;

    /// <summary>Harici sayfa ziyareti sonrası seçimi yeniden yükle.</summary>
    public void RefreshSelectedTeamsCount() => SelectedTeamsCount = _prefs.SelectedTeamIds.Count;

    [ObservableProperty] private bool allEnabled;
    [ObservableProperty] private bool generalEnabled;
    [ObservableProperty] private bool socialLiveEnabled;
    [ObservableProperty] private MatchNotificationMode matchMode;
    [ObservableProperty] private bool matchStartEnabled;
    [ObservableProperty] private bool matchEndEnabled;
    [ObservableProperty] private int selectedTeamsCount;

    /// <summary>
    /// The change hooks return early while this is true, so values set during construction are not
    /// saved back to the service.
    /// </summary>
    private bool _initializing = true;

    public NotificationSettingsViewModel(NotificationPreferencesService prefs)
    {
        _prefs = prefs;
        // Backing fields are assigned directly, which does not run the generated change hooks.
        allEnabled = _prefs.AllNotificationsEnabled;
        generalEnabled = _prefs.GeneralNotificationsEnabled;
        socialLiveEnabled = _prefs.SocialLiveNotificationsEnabled;
        matchMode = _prefs.MatchMode;
        matchStartEnabled = _prefs.MatchStartEnabled;
        matchEndEnabled = _prefs.MatchEndEnabled;
        // This one goes through the property, but no change hook is defined for it.
        SelectedTeamsCount = _prefs.SelectedTeamIds.Count;
        _initializing = false;
    }

    public bool IsMatchSectionEnabled => AllEnabled && MatchMode != MatchNotificationMode.Off;

    public bool IsSelectedTeamsMode => MatchMode == MatchNotificationMode.SelectedTeams;

    [RelayCommand]
    private async Task OpenTeamPickerAsync()
    {
        await Shell.Current.GoToAsync("TeamPickerPage");
    }

    /// <summary>
    /// The derived flag is raised before the guard, so bindings refresh even during initialization.
    /// </summary>
    partial void OnAllEnabledChanged(bool value)
    {
        OnPropertyChanged(nameof(IsMatchSectionEnabled));
        if (_initializing) return;
        // The discard starts the save without waiting for it; the property already holds the new
        // value.
        _ = _prefs.SetAllNotificationsEnabledAsync(value);
    }

    partial void OnGeneralEnabledChanged(bool value)
    {
        if (_initializing) return;
        _ = _prefs.SetGeneralNotificationsEnabledAsync(value);
    }

    partial void OnSocialLiveEnabledChanged(bool value)
    {
        if (_initializing) return;
        _ = _prefs.SetSocialLiveNotificationsEnabledAsync(value);
    }

    /// <summary>
    /// Mode feeds both derived flags; for example, switching to Off makes IsMatchSectionEnabled
    /// false even when AllEnabled is true.
    /// </summary>
    partial void OnMatchModeChanged(MatchNotificationMode value)
    {
        OnPropertyChanged(nameof(IsMatchSectionEnabled));
        OnPropertyChanged(nameof(IsSelectedTeamsMode));
        if (_initializing) return;
        _ = _prefs.SetMatchModeAsync(value);
    }

    partial void OnMatchStartEnabledChanged(bool value)
    {
        if (_initializing) return;
        _ = _prefs.SetMatchStartEnabledAsync(value);
    }

    partial void OnMatchEndEnabledChanged(bool value)
    {
        if (_initializing) return;
        _ = _prefs.SetMatchEndEnabledAsync(value);
    }
}
