// Stands in for Android.Widget.Button (a clickable view with a text).
using Android.Content;

namespace Android.Widget;

/// <summary>A push button.</summary>
public class Button(Context? context) : Android.Views.View(context)
{
    public string? Text { get; set; }
}
