// Stands in for AndroidX.Media3.Common.MediaItem and MediaItem.Builder (URI and MIME type of a media item).
namespace AndroidX.Media3.Common;

/// <summary>What to play.</summary>
public sealed class MediaItem
{
    private MediaItem(string uri, string? mimeType) => (Uri, MimeType) = (uri, mimeType);

    public string Uri { get; }
    public string? MimeType { get; }

    public static MediaItem FromUri(string uri) => new(uri, null);

    public sealed class Builder
    {
        private string? _uri;
        private string? _mimeType;
        public Builder SetUri(string? uri) { _uri = uri; return this; }
        public Builder SetMimeType(string? mimeType) { _mimeType = mimeType; return this; }
        public MediaItem Build() => new(_uri ?? "", _mimeType);
    }
}
