// Stands in for Android.Gms.Cast.Framework.CastContext, SessionManager, ISessionManagerListener, CastSession and
// CastState. No cast device is reachable here: no session ever starts and the state stays NoDevicesAvailable.
using Android.Content;
using AndroidX.MediaRouter.Media;

namespace Android.Gms.Cast.Framework;

public static class CastState
{
    public const int NoDevicesAvailable = 1;
    public const int NotConnected = 2;
    public const int Connected = 4;
}

/// <summary>The app's cast framework singleton.</summary>
public sealed class CastContext
{
    private static CastContext? _shared;
    private CastContext() { }

    public static CastContext GetSharedInstance(Context context) => _shared ??= new CastContext();

    public SessionManager SessionManager { get; } = new();
    public int CastState => Framework.CastState.NoDevicesAvailable;
    public MediaRouteSelector MergedSelector { get; } = new("com.google.android.gms.cast.CATEGORY_CAST");
}

/// <summary>Tracks the current cast session (none here) and tells listeners when one starts or ends.</summary>
public sealed class SessionManager
{
    private readonly List<ISessionManagerListener> _listeners = [];
    public CastSession? CurrentCastSession => null;
    public void AddSessionManagerListener(ISessionManagerListener listener) => _listeners.Add(listener);
    public void RemoveSessionManagerListener(ISessionManagerListener listener) => _listeners.Remove(listener);
}

public interface ISessionManagerListener
{
    void OnSessionStarted(CastSession session, string sessionId) { }
    void OnSessionEnded(CastSession session, int error) { }
}

/// <summary>A connection to a cast receiver.</summary>
public sealed class CastSession
{
    private CastSession() { }
}
