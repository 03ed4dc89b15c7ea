// Stands in for Android.App.Activity: its window, intent, orientation, picture-in-picture and the lifecycle and key
// callbacks. The system side (create, resume, new intent, keys) is driven through Android.App.Instrumentation.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App;

/// <summary>One screen of the app. Lifecycle callbacks only record state; subclasses add behaviour.</summary>
public class Activity : Context
{
    /// <summary>The most recently created or resumed activity, as MAUI's Platform.CurrentActivity reports it.</summary>
    internal static Activity? Current { get; private set; }

    public Activity()
    {
        Window = new Window(this);
        var manifest = (ActivityAttribute?)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));
        RequestedOrientation = manifest?.ScreenOrientation ?? ScreenOrientation.Unspecified;
        SupportsPictureInPicture = manifest?.SupportsPictureInPicture ?? false;
    }

    private bool SupportsPictureInPicture { get; }
    public Intent? Intent { get; set; }
    public Window? Window { get; }
    public View? CurrentFocus => Window?.CurrentFocus;
    public Application? Application => Android.App.Application.Context as Application;
    public ScreenOrientation RequestedOrientation { get; set; }
    public bool IsFinishing { get; private set; }
    public bool IsDestroyed { get; private set; }
    public bool IsResumed { get; private set; }
    public bool IsInPictureInPictureMode { get; private set; }

    protected internal virtual void OnCreate(Bundle? savedInstanceState) => Current = this;
    protected internal virtual void OnStart() { }
    protected internal virtual void OnResume() { IsResumed = true; Current = this; }
    protected internal virtual void OnPause() => IsResumed = false;
    protected internal virtual void OnStop() { }
    protected internal virtual void OnNewIntent(Intent? intent) { }
    protected internal virtual void OnDestroy()
    {
        IsDestroyed = true;
        if (Current == this) Current = null;
    }

    public virtual void OnWindowFocusChanged(bool hasFocus) { }
    public virtual void OnPictureInPictureModeChanged(bool isInPictureInPictureMode, Configuration? newConfig) { }
    public virtual void OnBackPressed() => Finish();

    /// <summary>Hands the key to OnKeyDown or OnKeyUp as the activity's default dispatch does.</summary>
    public virtual bool DispatchKeyEvent(KeyEvent? e) => e?.Action switch
    {
        KeyEventActions.Down => OnKeyDown(e.KeyCode, e),
        KeyEventActions.Up => OnKeyUp(e.KeyCode, e),
        _ => false
    };

    /// <summary>Back is tracked on down and acted on at up; other keys are not handled here.</summary>
    public virtual bool OnKeyDown(Keycode keyCode, KeyEvent? e) => keyCode == Keycode.Back;

    public virtual bool OnKeyUp(Keycode keyCode, KeyEvent? e)
    {
        if (keyCode != Keycode.Back) return false;
        OnBackPressed();
        return true;
    }

    public void AddContentView(View? view, ViewGroup.LayoutParams? @params)
    {
        if (view != null) (Window?.DecorView as ViewGroup)?.AddView(view, @params);
    }

    /// <summary>Enters picture-in-picture when the manifest allows it: the mode-change callback, then the pause.</summary>
    public bool EnterPictureInPictureMode(PictureInPictureParams @params)
    {
        if (!SupportsPictureInPicture)
            throw new InvalidOperationException("Current activity does not support picture-in-picture.");
        IsInPictureInPictureMode = true;
        OnPictureInPictureModeChanged(true, new Configuration());
        if (IsResumed) OnPause();
        return true;
    }

    public void Finish() => IsFinishing = true;
    public void FinishAffinity() => Finish();
}
