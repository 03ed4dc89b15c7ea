// Stands in for AndroidX.Media3.ExoPlayer.Source.IMediaSource and DefaultMediaSourceFactory (a media item bound to
// the data source that fetches it).
using AndroidX.Media3.Common;
using AndroidX.Media3.DataSource;

namespace AndroidX.Media3.ExoPlayer.Source;

public interface IMediaSource
{
    MediaItem MediaItem { get; }
}

/// <summary>Makes media sources whose requests carry the factory's headers.</summary>
public sealed class DefaultMediaSourceFactory(IDataSourceFactory dataSourceFactory)
{
    public IMediaSource CreateMediaSource(MediaItem mediaItem) => new MediaSource(mediaItem, dataSourceFactory);

    internal sealed record MediaSource(MediaItem MediaItem, IDataSourceFactory DataSource) : IMediaSource;
}
