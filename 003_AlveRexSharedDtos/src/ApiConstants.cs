namespace AlveRex.Shared;

/// <summary>
/// Where both apps find the backend API, and the key they send with it. Both come from settings
/// (environment variables) read here alone; no address or key is written into the code.
/// </summary>
public static class ApiConstants
{
    /// <summary>Base URL of the API, ending in '/'. Default: the backend replacement on this machine.</summary>
    public static string BaseUrl { get; } =
        (Environment.GetEnvironmentVariable("ALVEREX_API_BASE_URL") ?? "http://127.0.0.1:5080").TrimEnd('/') + "/";

    /// <summary>Value of the X-Api-Key header; empty when no key is configured.</summary>
    public static string ApiKeyValue { get; } = Environment.GetEnvironmentVariable("ALVEREX_API_KEY") ?? "";
}
