namespace AlveRex.Player;

/// <summary>
/// The player application: one window holding the shell.
/// </summary>
public class App : Application
{
    protected override Window CreateWindow(IActivationState? activationState) => new(new AppShell());
}
