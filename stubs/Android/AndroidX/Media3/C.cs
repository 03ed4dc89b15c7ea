// Stands in for AndroidX.Media3.Common.C and MimeTypes (the constants the player uses).
namespace AndroidX.Media3.Common;

public static class C
{
    public const long TimeUnset = long.MinValue + 1;
    public const int TrackTypeAudio = 1;
    public const int TrackTypeVideo = 2;
    public const int SelectionFlagDefault = 1;
}

public static class MimeTypes
{
    public const string ApplicationM3u8 = "application/x-mpegURL";
    public const string ApplicationMpd = "application/dash+xml";
    public const string VideoMp4 = "video/mp4";
    public const string TextVtt = "text/vtt";
}
