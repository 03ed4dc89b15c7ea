namespace AlveRex.Player.ViewModels;

/// <summary>
/// A sleep timer choice; zero minutes cancels a running timer.
/// </summary>
public sealed record SleepTimerOption(string Label, int Minutes)
{
    public override string ToString() => Label;
}
