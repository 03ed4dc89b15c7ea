namespace AlveRex.Catalog.Services
{
    /// <summary>
    /// Cross-platform interface for checking if network traffic interception is active.
    /// </summary>
    public interface INetworkCaptureGuard
    {
        /// <summary>
        /// Returns true if the device's VPN interface is active or a proxy is configured.
        /// </summary>
        bool IsNetworkBeingCaptured();
    }
}
