using System.Globalization;
using AlveRex.Shared.Dtos;

namespace AlveRex.Player.Services;

/// <summary>
/// Compares the settings' player version fields with the installed app's version code.
/// </summary>
public class PlayerUpdateService
{
    /// <summary>
    /// Null when updates are off, the installed version is current, or no valid link is set
    /// (PlayerUpdateUrl, else PlayerDownloadUrl).
    /// </summary>
    public PlayerUpdateInfo? CheckForUpdate(GeneralSettingsDto settings)
    {
        if (!settings.PlayerUpdateEnabled || settings.PlayerLatestVersionCode <= 0)
            return null;
        // On Android, BuildString is the package's versionCode.
        if (!int.TryParse(AppInfo.Current.BuildString, NumberStyles.Integer, CultureInfo.InvariantCulture, out var installed)
            || settings.PlayerLatestVersionCode <= installed)
            return null;
        var link = string.IsNullOrWhiteSpace(settings.PlayerUpdateUrl) ? settings.PlayerDownloadUrl : settings.PlayerUpdateUrl;
        if (!Uri.TryCreate(link, UriKind.Absolute, out var uri))
            return null;
        return new PlayerUpdateInfo(settings.PlayerUpdateIsForced, settings.PlayerLatestVersionName, settings.PlayerUpdateReleaseNotes, uri);
    }
}
