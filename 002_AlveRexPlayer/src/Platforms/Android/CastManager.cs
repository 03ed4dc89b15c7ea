using AlveRex.Player.Services;
using Android.Gms.Cast.Framework;
using Activity = Android.App.Activity;

namespace AlveRex.Player.Platforms.Android;

/// <summary>
/// Follows the app's cast sessions for one activity: when a session to a receiver starts, local playback is paused
/// so the stream does not play twice. Dispose stops following.
/// </summary>
public sealed class CastManager : IDisposable, ISessionManagerListener
{
    private readonly SessionManager _sessions;

    public CastManager(Activity activity)
    {
        _sessions = CastContext.GetSharedInstance(activity).SessionManager;
        _sessions.AddSessionManagerListener(this);
    }

    void ISessionManagerListener.OnSessionStarted(CastSession session, string sessionId)
        => PlayerControlBridge.PauseRequested?.Invoke();

    public void Dispose() => _sessions.RemoveSessionManagerListener(this);
}
