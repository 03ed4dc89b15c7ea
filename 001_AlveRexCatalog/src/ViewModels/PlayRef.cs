namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// The play reference to a content.
/// </summary>
/// <param name="ContentType">The content type</param>
/// <param name="ContentId">The content id</param>
/// <param name="IsSeekable">A bool saying if the player is seekable, meaning a rewind/forward is possible</param>
public record PlayRef(
    string ContentType,
    int ContentId,
    bool IsSeekable);
