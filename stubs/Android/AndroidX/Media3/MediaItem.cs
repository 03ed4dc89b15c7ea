// Stands in for AndroidX.Media3.Common.MediaItem, MediaItem.Builder and MediaItem.SubtitleConfiguration (URI and MIME
// type of a media item, and the subtitle files that go with it).
namespace AndroidX.Media3.Common;

/// <summary>What to play.</summary>
public sealed class MediaItem
{
    private MediaItem(string uri, string? mimeType, IList<SubtitleConfiguration> subtitles) =>
        (Uri, MimeType, SubtitleConfigurations) = (uri, mimeType, subtitles);

    public string Uri { get; }
    public string? MimeType { get; }
    public IList<SubtitleConfiguration> SubtitleConfigurations { get; }

    public static MediaItem FromUri(string uri) => new(uri, null, []);

    public sealed class Builder
    {
        private string? _uri;
        private string? _mimeType;
        private IList<SubtitleConfiguration> _subtitles = [];
        public Builder SetUri(string? uri) { _uri = uri; return this; }
        public Builder SetMimeType(string? mimeType) { _mimeType = mimeType; return this; }
        public Builder SetSubtitleConfigurations(IList<SubtitleConfiguration> subtitles) { _subtitles = [.. subtitles]; return this; }
        /// <summary>
        /// With no URI set, Build gives an item whose Uri is an empty string in this stub; Media3
        /// instead builds an item with no local configuration.
        /// </summary>
        public MediaItem Build() => new(_uri ?? "", _mimeType, _subtitles);
    }

    /// <summary>A side-loaded subtitle file.</summary>
    public sealed class SubtitleConfiguration
    {
        private SubtitleConfiguration(Android.Net.Uri uri, string? mimeType, int selectionFlags) =>
            (Uri, MimeType, SelectionFlags) = (uri, mimeType, selectionFlags);

        public Android.Net.Uri Uri { get; }
        public string? MimeType { get; }
        public int SelectionFlags { get; }

        public sealed class Builder(Android.Net.Uri uri)
        {
            private string? _mimeType;
            private int _selectionFlags;
            public Builder SetMimeType(string? mimeType) { _mimeType = mimeType; return this; }
            public Builder SetSelectionFlags(int selectionFlags) { _selectionFlags = selectionFlags; return this; }
            public SubtitleConfiguration Build() => new(uri, _mimeType, _selectionFlags);
        }
    }
}
