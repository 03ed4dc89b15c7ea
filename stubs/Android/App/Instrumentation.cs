// Stands in for Android.App.Instrumentation: the system side that creates apps, drives activity lifecycles and
// sends key events to the focused window (a showing dialog takes the keys first).
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App;

/// <summary>What the host calls in place of the Android system.</summary>
public class Instrumentation
{
    public void CallApplicationOnCreate(Application app) => app.OnCreate();
    public void CallActivityOnCreate(Activity activity, Bundle? icicle) => activity.OnCreate(icicle);
    public void CallActivityOnStart(Activity activity) => activity.OnStart();

    /// <summary>Resumes the activity; its window then regains focus unless a dialog holds it.</summary>
    public void CallActivityOnResume(Activity activity)
    {
        activity.OnResume();
        if (AlertDialog.ShowingFor(activity) is null) activity.OnWindowFocusChanged(true);
    }

    public void CallActivityOnPause(Activity activity) => activity.OnPause();
    public void CallActivityOnStop(Activity activity) => activity.OnStop();
    public void CallActivityOnNewIntent(Activity activity, Intent intent) => activity.OnNewIntent(intent);
    public void CallActivityOnDestroy(Activity activity) => activity.OnDestroy();

    /// <summary>Sends a key to the current activity; a showing dialog gets it instead (Back cancels a cancelable one).</summary>
    public void SendKeySync(KeyEvent e)
    {
        var activity = Activity.Current ?? throw new InvalidOperationException("No activity has focus.");
        if (AlertDialog.ShowingFor(activity) is { } dialog)
        {
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up && dialog.Cancelable) dialog.Cancel();
            return;
        }
        activity.DispatchKeyEvent(e);
    }

    public void SendKeyDownUpSync(Keycode key)
    {
        SendKeySync(new KeyEvent(KeyEventActions.Down, key));
        SendKeySync(new KeyEvent(KeyEventActions.Up, key));
    }
}
