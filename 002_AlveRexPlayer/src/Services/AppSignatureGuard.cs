using System.Security.Cryptography;
using PackageInfoFlags = Android.Content.PM.PackageInfoFlags;

namespace AlveRex.Player.Services;

/// <summary>
/// Compares the certificates that signed the running package with the release certificate. A package with no
/// signer, or with a signer other than the release one, is tampered. The check fails closed: when the package
/// cannot be read, it counts as tampered.
/// </summary>
public static class AppSignatureGuard
{
    /// <summary>
    /// SHA-256 (hex) of the release signing certificate. The maker's certificate is not part of this repository,
    /// so nothing matches it here and every package is reported as tampered.
    /// </summary>
    private const string ReleaseCertificateSha256 = "";

    private static string[]? _signerDigests;

    /// <summary>Reads the running package's signers once; IsTampered compares them.</summary>
    public static void Initialize()
    {
        try
        {
            var context = Android.App.Application.Context ?? throw new InvalidOperationException("No application context.");
            var info = context.PackageManager!.GetPackageInfo(context.PackageName!, PackageInfoFlags.SigningCertificates);
            _signerDigests = (info.SigningInfo?.GetApkContentsSigners() ?? [])
                .Select(s => Convert.ToHexString(SHA256.HashData(s.ToByteArray())))
                .ToArray();
        }
        catch (Exception)
        {
            _signerDigests = [];
        }
    }

    public static bool IsTampered()
    {
        if (_signerDigests is null) Initialize();
        return _signerDigests!.Length == 0
            || _signerDigests.Any(d => !d.Equals(ReleaseCertificateSha256, StringComparison.OrdinalIgnoreCase));
    }
}
