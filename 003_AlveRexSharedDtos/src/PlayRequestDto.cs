namespace AlveRex.Shared.Dtos;

/// <summary>
/// What the server hands back for a resolved play token: the content and its sources in order.
/// </summary>
public record PlayRequestDto(
    string Title,
    bool IsSeekable,
    int StartPositionSeconds,
    string ContentType,
    int ContentId,
    List<PlaySourceDto> Sources);
