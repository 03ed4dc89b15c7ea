// Stands in for Android.Content.DialogClickEventArgs and DialogButtonType (IDialogInterface.OnClickListener arguments).
namespace Android.Content;

public enum DialogButtonType { Neutral = -3, Negative = -2, Positive = -1 }

/// <summary>Which dialog button was clicked.</summary>
public class DialogClickEventArgs(int which) : EventArgs
{
    public int Which { get; } = which;
}
