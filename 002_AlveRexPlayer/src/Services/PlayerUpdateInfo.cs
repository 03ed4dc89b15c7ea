namespace AlveRex.Player.Services;

/// <summary>
/// A newer player version offered by the settings. A forced one is shown as a wall that cannot be
/// left; otherwise as a dismissable banner.
/// </summary>
public record PlayerUpdateInfo(bool IsForced, string VersionName, string ReleaseNotes, Uri UpdateUri);
