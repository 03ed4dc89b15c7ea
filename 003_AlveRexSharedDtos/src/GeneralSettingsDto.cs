/*
 * Holds the control-panel settings as one flat object of mutable properties, each with a starting
 * value, so a new instance can be used before anything is assigned. Strings start as a fixed value
 * or an empty string, never null. Booleans and integers without an initializer start at false or
 * zero. The properties cover exit and welcome behaviour, notices, separate update blocks for the
 * app and the player, source connection values, per-source host lists and a logo overlay's
 * placement and look.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AlveRex.Shared.Dtos;

/// <summary>إعدادات عامة من لوحة التحكم</summary>
public class GeneralSettingsDto
{
    /// <summary>
    /// Defaults to the Arabic language code. Any other text is accepted, because nothing here
    /// checks the value.
    /// </summary>
    public string PrimaryLanguage { get; set; } = "ar";
    public string AppDescription { get; set; } = "";
    public bool AskConfirmExit { get; set; } = true;
    public bool ExitRequirePassword { get; set; }
    public bool AllowScreenshots { get; set; } = true;
    public bool PermissionMicrophone { get; set; }
    public bool PermissionNotifications { get; set; } = true;
    public string ShareTitle { get; set; } = "";
    public string ShareText { get; set; } = "";
    public string WelcomeTitle { get; set; } = "";
    public string WelcomeText { get; set; } = "";
    public string WelcomeButtonText { get; set; } = "";
    public string WelcomeButtonUrl { get; set; } = "";
    /// <summary>
    /// This is the only welcome text with a non-empty default. The other welcome strings start
    /// empty.
    /// </summary>
    public string WelcomePrimaryButtonText { get; set; } = "تمام";
    public bool WelcomeDontShowAgainOption { get; set; } = true;
    /// <summary>
    /// The mode is free text rather than an enum. "none" is the only value that appears here.
    /// </summary>
    public string ExitMessageMode { get; set; } = "none";
    public string ExitMessageText { get; set; } = "";
    public string ExitButtonText { get; set; } = "";
    public string ExitButtonUrl { get; set; } = "";
    public string ExitPassword { get; set; } = "";
    public string AdmobAppId { get; set; } = "";
    public string FacebookAppId { get; set; } = "";
    public bool MaintenanceEnabled { get; set; }
    public string MaintenanceMessage { get; set; } = "";
    public bool TickerEnabled { get; set; }
    public string TickerText { get; set; } = "";
    /// <summary>
    /// Update checking starts enabled while the version code is zero and the URL is empty. The type
    /// enforces no relation between these fields.
    /// </summary>
    public bool UpdateEnabled { get; set; } = true;
    public int LatestVersionCode { get; set; }
    public string LatestVersionName { get; set; } = "";
    public bool UpdateIsForced { get; set; }
    public string UpdateUrl { get; set; } = "";
    public string UpdateReleaseNotes { get; set; } = "";
    public bool PlayerUpdateEnabled { get; set; } = true;
    public int PlayerLatestVersionCode { get; set; }
    public string PlayerLatestVersionName { get; set; } = "";
    public bool PlayerUpdateIsForced { get; set; }
    public string PlayerUpdateUrl { get; set; } = "";
    public string PlayerUpdateReleaseNotes { get; set; } = "";
    public string PlayerDownloadUrl { get; set; } = "";
    public string TelegramUrl { get; set; } = "";
    public bool ShowSlideMenu { get; set; }
    public bool MatchDetailsFirst { get; set; }
    /// <summary>
    /// Connection values for a source are stored as plain strings that default to empty. Nothing
    /// here marks them as required.
    /// </summary>
    public string YacineApiBaseUrl { get; set; } = "";
    public string YacineSecretKey { get; set; } = "";
    public string YacineUserAgent { get; set; } = "";
    public string YacineFirebaseApiKey { get; set; } = "";
    public string YacineFirebaseProjectId { get; set; } = "";
    public string YacineFirebaseAppId { get; set; } = "";
    public string RuyasBaseUrl { get; set; } = "";
    public string RuyasKey { get; set; } = "";
    /// <summary>
    /// Each host list is a single string rather than a collection. The type neither splits nor
    /// checks it, so the format is left to the code that reads it.
    /// </summary>
    public string AkwamHosts { get; set; } = "";
    public string MyElitepHosts { get; set; } = "";
    public string EgyDeadHosts { get; set; } = "";
    public string Mp4UploadHosts { get; set; } = "";
    public string FilemoonHosts { get; set; } = "";
    public string VidmolyHosts { get; set; } = "";
    public string ForaFileHosts { get; set; } = "";
    public string AflaamHosts { get; set; } = "";
    public string Aflam4YouHosts { get; set; } = "";
    public string CdnLiveTvHosts { get; set; } = "";
    public string Drama4AllHosts { get; set; } = "";
    public string EmbedSeekHosts { get; set; } = "";
    public string EpiEmbedsHosts { get; set; } = "";
    public string BtolatHosts { get; set; } = "";
    public string CimaLightHosts { get; set; } = "";
    public string FootArchivesHosts { get; set; } = "";
    public string GoSportHosts { get; set; } = "";
    public string GomStreamHosts { get; set; } = "";
    public string GovidLiveHosts { get; set; } = "";
    public string GozoWatchHosts { get; set; } = "";
    public string HyperWatchingHosts { get; set; } = "";
    public string KoraPlusHosts { get; set; } = "";
    public string Man1tedHosts { get; set; } = "";
    public string ParsaTvHosts { get; set; } = "";
    public string AloulaHosts { get; set; } = "";
    public string PlaymateHosts { get; set; } = "";
    public string QanwatLiveHosts { get; set; } = "";
    public string QfilmHosts { get; set; } = "";
    public string SaveFilesHosts { get; set; } = "";
    public string SnrtLiveHosts { get; set; } = "";
    public string VidaraaHosts { get; set; } = "";
    public string VoeHosts { get; set; } = "";
    public string WideIptvHosts { get; set; } = "";
    public string WorldsTvMobileHosts { get; set; } = "";
    public string AlooyTvHosts { get; set; } = "";
    public string LockpopHosts { get; set; } = "";
    public string QuotarevivalHosts { get; set; } = "";
    public string WristprayHosts { get; set; } = "";
    public string PackedHlsHosts { get; set; } = "";
    public string KnownEmbedHosts { get; set; } = "";
    public string WecimaHosts { get; set; } = "";
    public string FacebookGroupUrl { get; set; } = "";
    public string FacebookPageUrl { get; set; } = "";
    public bool LogoMaskEnabled { get; set; }
    /// <summary>
    /// Position, style and size are free-text strings with the defaults "top_right", "capsule" and
    /// "medium". They are not validated against a fixed set.
    /// </summary>
    public string LogoMaskPosition { get; set; } = "top_right";
    public string LogoMaskStyle { get; set; } = "capsule";
    public string LogoMaskSize { get; set; } = "medium";
    public string LogoMaskCustomUrl { get; set; } = "";
    public string LogoMaskBadgeText { get; set; } = "STREAM HUB";
    /// <summary>
    /// Opacity is a double starting at 0.95. Nothing in this type clamps it to a range.
    /// </summary>
    public double LogoMaskOpacity { get; set; } = 0.95;
    public int LogoMaskOffsetX { get; set; } = 16;
    public int LogoMaskOffsetY { get; set; } = 16;
    public int LogoMaskHeight { get; set; } = 36;
    /// <summary>
    /// Width has no initializer, so it starts at zero, unlike height, which starts at 36.
    /// </summary>
    public int LogoMaskWidth { get; set; }
    /// <summary>
    /// The default of 18 is exactly half the default height of 36.
    /// </summary>
    public int LogoMaskCornerRadius { get; set; } = 18;
}
