// Stands in for Android.Media.Session.MediaSession (the view model imports its static members; none is called).
using Android.Content;

namespace Android.Media.Session;

/// <summary>A media session that lets controllers and media keys reach the player.</summary>
public sealed class MediaSession(Context context, string tag)
{
    public string Tag { get; } = tag;
    public bool Active { get; set; }
}
