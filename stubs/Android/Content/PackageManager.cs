// Stands in for Android.Content.PM.PackageManager, PackageInfo, SigningInfo, Signature and PackageInfoFlags.
// The running "package" is the assembly of the app's Application class; its signers are that assembly's
// strong-name public key (none when the assembly is not signed).
namespace Android.Content.PM;

[Flags]
public enum PackageInfoFlags { Signatures = 0x40, SigningCertificates = 0x8000000 }

/// <summary>Answers package queries for the running app only.</summary>
public class PackageManager
{
    private readonly Android.App.Application _app;
    internal PackageManager(Android.App.Application app) => _app = app;

    public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
    {
        if (packageName != _app.PackageName) throw new NameNotFoundException(packageName);
        var key = _app.GetType().Assembly.GetName().GetPublicKey() ?? [];
        Signature[] signers = key.Length == 0 ? [] : [new Signature(key)];
        return new PackageInfo(packageName, new SigningInfo(signers));
    }

    public class NameNotFoundException(string name) : Exception(name);
}

public class PackageInfo(string packageName, SigningInfo signingInfo)
{
    public string PackageName { get; } = packageName;
    public SigningInfo? SigningInfo { get; } = signingInfo;
}

public class SigningInfo(Signature[] signers)
{
    public Signature[] GetApkContentsSigners() => signers;
}

public class Signature(byte[] bytes)
{
    public byte[] ToByteArray() => (byte[])bytes.Clone();
}
