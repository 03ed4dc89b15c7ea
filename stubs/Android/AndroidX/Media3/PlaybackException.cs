// Stands in for AndroidX.Media3.Common.PlaybackException (error code, its name and the cause's message).
namespace AndroidX.Media3.Common;

/// <summary>Why playback failed.</summary>
public class PlaybackException(string? message, Exception? cause, int errorCode) : Exception(message, cause)
{
    public const int ErrorCodeIoNetworkConnectionFailed = 2001;
    public const int ErrorCodeIoNetworkConnectionTimeout = 2002;
    public const int ErrorCodeIoBadHttpStatus = 2004;
    public const int ErrorCodeParsingContainerUnsupported = 3003;

    public int ErrorCode { get; } = errorCode;

    /// <summary>
    /// Names only four codes; others give ERROR_CODE_UNSPECIFIED, unlike Media3, which names every
    /// defined code.
    /// </summary>
    public string ErrorCodeName => ErrorCode switch
    {
        ErrorCodeIoNetworkConnectionFailed => "ERROR_CODE_IO_NETWORK_CONNECTION_FAILED",
        ErrorCodeIoNetworkConnectionTimeout => "ERROR_CODE_IO_NETWORK_CONNECTION_TIMEOUT",
        ErrorCodeIoBadHttpStatus => "ERROR_CODE_IO_BAD_HTTP_STATUS",
        ErrorCodeParsingContainerUnsupported => "ERROR_CODE_PARSING_CONTAINER_UNSUPPORTED",
        _ => "ERROR_CODE_UNSPECIFIED"
    };
}
