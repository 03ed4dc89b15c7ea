// Stands in for Microsoft.Maui.MauiAppCompatActivity (Android only): on create it asks the MAUI application for its
// window and gives that window a handler whose platform view is this activity, and passes the activity's lifecycle on
// to the window (created, resumed and activated, deactivated, stopped, destroying), as MAUI does on a device.
using Android.OS;
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui;

/// <summary>The activity that shows a MAUI window.</summary>
public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
{
    /// <summary>The MAUI window this activity shows (set in OnCreate).</summary>
    public IWindow? MauiWindow { get; private set; }

    protected internal override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        var app = MauiApplication.Current ?? throw new InvalidOperationException("The MauiApplication has not been created.");
        var context = new MauiContext(app.Services);
        var handler = new ActivityWindowHandler(this);
        handler.SetMauiContext(context);
        MauiWindow = app.Application.CreateWindow(new ActivationState(context));
        MauiWindow.Handler = handler;
        MauiWindow.Created();
    }

    /// <summary>MAUI's back callback: the window's pages take back first; when none does, the activity closes.</summary>
    public override void OnBackPressed()
    {
        if (MauiWindow?.BackButtonClicked() != true) base.OnBackPressed();
    }

    protected internal override void OnResume()
    {
        base.OnResume();
        MauiWindow?.Resumed();
        MauiWindow?.Activated();
    }

    protected internal override void OnPause()
    {
        MauiWindow?.Deactivated();
        base.OnPause();
    }

    protected internal override void OnStop()
    {
        MauiWindow?.Stopped();
        base.OnStop();
    }

    protected internal override void OnDestroy()
    {
        MauiWindow?.Destroying();
        base.OnDestroy();
    }

    private sealed class ActivityWindowHandler(Android.App.Activity activity) : ElementHandler<IWindow, Android.App.Activity>(ElementMapper)
    {
        protected override Android.App.Activity CreatePlatformElement() => activity;
    }
}
