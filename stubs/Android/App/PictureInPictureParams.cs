// Stands in for Android.App.PictureInPictureParams and its Builder.
namespace Android.App;

/// <summary>Parameters of a picture-in-picture request.</summary>
public sealed class PictureInPictureParams
{
    private PictureInPictureParams() { }

    public sealed class Builder
    {
        public PictureInPictureParams Build() => new();
    }
}
