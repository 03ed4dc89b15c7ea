namespace AlveRex.Player;

/// <summary>
/// The Android application: MAUI builds the app from MauiProgram when the process starts, before MainActivity.
/// </summary>
public class MainApplication : MauiApplication
{
    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
