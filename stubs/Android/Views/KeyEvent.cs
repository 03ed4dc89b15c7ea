// Stands in for Android.Views.KeyEvent, KeyEventActions and Keycode (the key codes the player handles).
namespace Android.Views;

public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

public enum Keycode
{
    Back = 4, DpadUp = 19, DpadDown = 20, DpadLeft = 21, DpadRight = 22, DpadCenter = 23, Enter = 66,
    Headsethook = 79, Menu = 82, MediaPlayPause = 85, MediaStop = 86, MediaNext = 87, MediaPrevious = 88,
    MediaRewind = 89, MediaFastForward = 90, MediaPlay = 126, MediaPause = 127
}

/// <summary>A key press or release.</summary>
public class KeyEvent(KeyEventActions action, Keycode code)
{
    public KeyEventActions Action { get; } = action;
    public Keycode KeyCode { get; } = code;
}
