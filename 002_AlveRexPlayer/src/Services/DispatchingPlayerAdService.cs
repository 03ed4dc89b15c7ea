namespace AlveRex.Player.Services;

/// <summary>
/// Hands each unit code to the network that serves it: AdMob unit ids to AdMob, http(s) links to
/// the smartlink service. Other codes get no ad.
/// </summary>
public class DispatchingPlayerAdService(AdMobProvider adMob, SmartlinkPlayerAdService smartlink) : IPlayerAdService
{
    public Task PreloadAsync(string unitCode) => For(unitCode)?.PreloadAsync(unitCode) ?? Task.CompletedTask;

    public Task<bool> ShowPreRollAsync(string unitCode, CancellationToken ct = default) =>
        For(unitCode)?.ShowPreRollAsync(unitCode, ct) ?? Task.FromResult(false);

    private IPlayerAdService? For(string unitCode) =>
        AdMobProvider.CanServe(unitCode) ? adMob.Ads
        : SmartlinkPlayerAdService.CanServe(unitCode) ? smartlink
        : null;
}
