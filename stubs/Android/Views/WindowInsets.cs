// Stands in for Android.Views.WindowInsets.Type and IWindowInsetsController (showing and hiding system bars).
namespace Android.Views;

public class WindowInsets
{
    public static class Type
    {
        public static int StatusBars() => 1;
        public static int NavigationBars() => 2;
        public static int SystemBars() => 7;
    }
}

public interface IWindowInsetsController
{
    int SystemBarsBehavior { get; set; }
    void Show(int types);
    void Hide(int types);
}

/// <summary>Records which inset types are hidden (readable as HiddenTypes).</summary>
public sealed class WindowInsetsController : IWindowInsetsController
{
    public int SystemBarsBehavior { get; set; }
    public int HiddenTypes { get; private set; }
    public void Show(int types) => HiddenTypes &= ~types;
    public void Hide(int types) => HiddenTypes |= types;
}
