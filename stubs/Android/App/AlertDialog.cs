// Stands in for Android.App.Dialog, Android.App.AlertDialog and AlertDialog.Builder. A shown dialog takes the window
// focus from its activity until dismissed. Stand-in hooks for the host: AlertDialog.LastShown and AlertDialog.AnyShown;
// a button is clicked through GetButton((int)DialogButtonType.Positive).PerformClick().
using Android.Content;
using Android.Widget;

namespace Android.App;

/// <summary>A window over an activity.</summary>
public class Dialog(Context context)
{
    public Context Context { get; } = context;
    public bool IsShowing { get; private set; }
    public bool Cancelable { get; private set; } = true;

    public void SetCancelable(bool flag) => Cancelable = flag;

    public virtual void Show()
    {
        if (IsShowing) return;
        IsShowing = true;
        (Context as Activity)?.OnWindowFocusChanged(false);
    }

    public void Dismiss()
    {
        if (!IsShowing) return;
        IsShowing = false;
        (Context as Activity)?.OnWindowFocusChanged(true);
    }

    public void Cancel() => Dismiss();
}

/// <summary>A dialog with a title, a message and up to three buttons.</summary>
public class AlertDialog : Dialog
{
    private static readonly List<AlertDialog> Showing = [];
    private readonly Dictionary<int, Button> _buttons = [];

    private AlertDialog(Context context) : base(context) { }

    /// <summary>Stand-in hook: the dialog shown last (still readable after it is dismissed).</summary>
    public static AlertDialog? LastShown { get; private set; }
    /// <summary>Stand-in hook: raised whenever a dialog is shown.</summary>
    public static event Action<AlertDialog>? AnyShown;

    public string? Title { get; private set; }
    public string? Message { get; private set; }
    public IReadOnlyCollection<Button> Buttons => _buttons.Values;

    public Button? GetButton(int whichButton) => _buttons.GetValueOrDefault(whichButton);

    internal static AlertDialog? ShowingFor(Activity activity)
    {
        lock (Showing) return Showing.LastOrDefault(d => d.IsShowing && d.Context == activity);
    }

    public override void Show()
    {
        base.Show();
        lock (Showing) { Showing.RemoveAll(d => !d.IsShowing); Showing.Add(this); }
        LastShown = this;
        AnyShown?.Invoke(this);
    }

    public sealed class Builder(Context context)
    {
        private readonly AlertDialog _dialog = new(context);

        public Builder SetTitle(string? title) { _dialog.Title = title; return this; }
        public Builder SetMessage(string? message) { _dialog.Message = message; return this; }
        public Builder SetCancelable(bool cancelable) { _dialog.SetCancelable(cancelable); return this; }
        public Builder SetPositiveButton(string? text, EventHandler<DialogClickEventArgs>? handler) => SetButton(DialogButtonType.Positive, text, handler);
        public Builder SetNegativeButton(string? text, EventHandler<DialogClickEventArgs>? handler) => SetButton(DialogButtonType.Negative, text, handler);
        public Builder SetNeutralButton(string? text, EventHandler<DialogClickEventArgs>? handler) => SetButton(DialogButtonType.Neutral, text, handler);

        /// <summary>A click runs the handler, then dismisses the dialog.</summary>
        private Builder SetButton(DialogButtonType which, string? text, EventHandler<DialogClickEventArgs>? handler)
        {
            var button = new Button(context) { Text = text };
            button.Click += (_, _) =>
            {
                handler?.Invoke(_dialog, new DialogClickEventArgs((int)which));
                _dialog.Dismiss();
            };
            _dialog._buttons[(int)which] = button;
            return this;
        }

        public AlertDialog Create() => _dialog;
        public AlertDialog Show() { _dialog.Show(); return _dialog; }
    }
}
