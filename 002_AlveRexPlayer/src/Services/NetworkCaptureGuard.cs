// One interface for both apps: the catalog's INetworkCaptureGuard (in 003) is the player's too.
global using INetworkCaptureGuard = AlveRex.Catalog.Services.INetworkCaptureGuard;
using System.Net.NetworkInformation;

namespace AlveRex.Player.Services;

/// <summary>
/// Reports traffic interception: a VPN/tunnel interface that is up, or an HTTP proxy configured in
/// the environment or the system proxy settings. Nothing is cached; every call checks again.
/// </summary>
public class NetworkCaptureGuard : INetworkCaptureGuard
{
    private static readonly string[] TunnelPrefixes = ["tun", "tap", "ppp", "wg", "ipsec", "utun", "vpn"];
    private static readonly string[] ProxyVariables = ["HTTP_PROXY", "HTTPS_PROXY", "ALL_PROXY", "http_proxy", "https_proxy", "all_proxy"];

    public bool IsNetworkBeingCaptured() => IsVpnActive() || IsProxyConfigured();

    private static bool IsVpnActive()
    {
        try
        {
            return NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up &&
                (n.NetworkInterfaceType is NetworkInterfaceType.Ppp or NetworkInterfaceType.Tunnel ||
                 TunnelPrefixes.Any(p => n.Name.StartsWith(p, StringComparison.OrdinalIgnoreCase))));
        }
        catch (NetworkInformationException)
        {
            return false;
        }
    }

    private static bool IsProxyConfigured()
    {
        if (ProxyVariables.Any(v => !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(v))))
            return true;
        // The system proxy (Android's global proxy setting is surfaced here too) answers with a
        // different URI than the probe when traffic would be sent through a proxy.
        var probe = new Uri("https://example.com/");
        var proxied = HttpClient.DefaultProxy.GetProxy(probe);
        return proxied != null && proxied != probe;
    }
}
