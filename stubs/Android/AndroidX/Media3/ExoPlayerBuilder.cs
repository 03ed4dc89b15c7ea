// Stands in for AndroidX.Media3.ExoPlayer.IExoPlayer and ExoPlayerBuilder (ExoPlayer.Builder).
using Android.Content;
using AndroidX.Media3.Common;
using AndroidX.Media3.ExoPlayer.Source;

namespace AndroidX.Media3.ExoPlayer;

public interface IExoPlayer : IPlayer
{
    void SetMediaSource(IMediaSource mediaSource);
    void SetMediaSource(IMediaSource mediaSource, long startPositionMs);
}

/// <summary>Builds the stand-in renderer (StandInExoPlayer).</summary>
public sealed class ExoPlayerBuilder(Context? context)
{
    public IExoPlayer Build() => new StandInExoPlayer();
}
