namespace AlveRex.Player.Services;

/// <summary>
/// The AdMob network for the dispatcher: says which unit codes are AdMob's and hands out the
/// shared AdMobPlayerAdService.
/// </summary>
public class AdMobProvider(AdMobPlayerAdService ads)
{
    public AdMobPlayerAdService Ads { get; } = ads;

    /// <summary>AdMob unit ids look like "ca-app-pub-0000000000000000/0000000000".</summary>
    public static bool CanServe(string unitCode) =>
        unitCode.StartsWith("ca-app-pub-", StringComparison.Ordinal) && unitCode.Contains('/');
}
