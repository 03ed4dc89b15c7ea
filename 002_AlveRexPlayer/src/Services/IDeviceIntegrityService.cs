namespace AlveRex.Player.Services;

/// <summary>
/// Checks whether the device can be trusted with playback and API access (rooted, hooked or
/// debugged devices cannot).
/// </summary>
public interface IDeviceIntegrityService
{
    /// <summary>True when a sign of a compromised device was found; <see cref="LastReason"/> names it.</summary>
    bool IsDeviceCompromised();

    /// <summary>What the last check found, or null when it found nothing.</summary>
    string? LastReason { get; }
}
