using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.MediaRouter.App;
using Android.Gms.Ads;
using Android.Gms.Cast;
using Android.Gms.Cast.Framework;
using AndroidX.MediaRouter.Media;
using Java.Lang;
using Microsoft.Maui;

using AlertDialog = Android.App.AlertDialog;
using View = Android.Views.View;
using Uri = System.Uri;
using Environment = System.Environment;
using Task = System.Threading.Tasks.Task;

using AlveRex.Player.Platforms.Android;
using AlveRex.Player.Services;

namespace AlveRex.Player
{
    /// <summary>
    /// SingleTop makes deep links to a running instance arrive through OnNewIntent instead of a new
    /// activity. The listed configuration changes are handled in place, so toggling orientation
    /// does not recreate the activity.
    /// </summary>
    [Activity(
        Theme = "@style/Maui.SplashTheme",
        MainLauncher = true,
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density,
        SupportsPictureInPicture = true,
        ResizeableActivity = true)]
    [IntentFilter(
        new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataScheme = "alverexplayer",
        DataHost = "play")]
    [IntentFilter(
        new[] { Android.Content.Intent.ActionMain },
        Categories = new[] { "android.intent.category.LEANBACK_LAUNCHER" })]
    public class MainActivity : MauiAppCompatActivity
    {
        // Static, so it is shared by all instances. It is set by EnterPlayerMode and cleared by
        // ExitPlayerMode, and it decides how keys, back and focus are handled.
        public static bool IsPlayerScreenActive;
        private bool _fullscreenBarsForcedVisible;
        private bool _enteringPictureInPicture;
        private CastManager? _castManager;
        private bool _castSetupAttempted;
        public static MediaRouteButton? CastButtonRef;

        public override bool DispatchKeyEvent(KeyEvent? e)
        {
            if (e != null && e.Action == KeyEventActions.Down && e.KeyCode is (Keycode.DpadUp or Keycode.DpadDown or Keycode.DpadLeft or Keycode.DpadRight))
            {
                // When the player controls overlay is visible, keep D-pad focus inside
                // the overlay so the user can navigate Rewind / PlayPause / Forward /
                // Speed / Full / crop / share etc.
                bool overlayVisible = PlayerControlBridge.AreControlsVisible?.Invoke() == true;
                if (!IsPlayerScreenActive || overlayVisible)
                {
                    var decor = Window?.DecorView as ViewGroup;
                    // Focus is only re-seeded when nothing usable holds it: no focused view, a
                    // focused view that is hidden or fully clipped, or one covering at least 90%
                    // of the window width and half its height. On a 1920x1080 decor, a focused
                    // view of 1728x540 or larger counts as a full-screen container and is
                    // replaced.
                    if (decor != null && (CurrentFocus == null ||
                        !CurrentFocus.IsShown || !CurrentFocus.GetGlobalVisibleRect(new Android.Graphics.Rect()) ||
                        (CurrentFocus.Width >= decor.Width * 0.9 && CurrentFocus.Height >= decor.Height * 0.5)))
                    {
                        var focusables = new Android.Runtime.JavaList<View>();
                        decor.AddFocusables(focusables, FocusSearchDirection.Down);
                        View? first = null;
                        int firstTop = int.MaxValue;
                        int firstLeft = int.MaxValue;
                        foreach (var v in focusables)
                        {
                            // Only views registered with TvFocus are candidates, so other
                            // focusable views inside the decor are never picked here.
                            if (!TvFocus.IsWired(v)) continue;
                            var rect = new Android.Graphics.Rect();
                            if (v.GetGlobalVisibleRect(rect) && rect.Width() > 0 && rect.Height() > 0)
                            {
                                // Sort by geometric top-left so the picked element is the
                                // visible first card / first screen element. AddFocusables'
                                // tree order can return cards from nested or off-screen
                                // ancestors before the focusable actually painted at top.
                                if (rect.Top < firstTop || (rect.Top == firstTop && rect.Left < firstLeft))
                                {
                                    first = v;
                                    firstTop = rect.Top;
                                    firstLeft = rect.Left;
                                }
                            }
                        }
                        // If nothing qualifies or RequestFocus refuses, the key falls through to
                        // normal dispatch rather than being swallowed.
                        if (first != null && first.RequestFocus())
                            return true;
                    }
                }
            }
            return base.DispatchKeyEvent(e);
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent? e)
        {
            // Only intercept when the player screen is the active tab. When the
            // in-player overlay controls are visible, let Android focus navigation
            // handle D-pad events so the player still shows Rewind/
            // PlayPause/Forward as navigable items.
            bool overlayVisible = PlayerControlBridge.AreControlsVisible?.Invoke() == true;
            bool dpadKey = keyCode is Keycode.DpadUp or Keycode.DpadDown or Keycode.DpadLeft
                or Keycode.DpadRight or Keycode.DpadCenter;
            // When the overlay is visible, D-pad keys fall through to base handling, but media
            // keys and Menu are still routed to the player callbacks.
            if (IsPlayerScreenActive && !(overlayVisible && dpadKey))
            {
                switch (keyCode)
                {
                    // Returning true even when the bridge callback is null still consumes the key,
                    // so it never reaches base handling while the player screen is active.
                    case Keycode.DpadCenter:
                    case Keycode.Headsethook:
                    case Keycode.MediaPlayPause:
                        PlayerControlBridge.TogglePlayPauseRequested?.Invoke();
                        return true;
                    case Keycode.MediaPlay:
                        PlayerControlBridge.PlayRequested?.Invoke();
                        return true;
                    case Keycode.MediaPause:
                        PlayerControlBridge.PauseRequested?.Invoke();
                        return true;
                    case Keycode.DpadLeft:
                    case Keycode.MediaPrevious:
                    case Keycode.MediaRewind:
                        PlayerControlBridge.RewindRequested?.Invoke();
                        return true;
                    case Keycode.DpadRight:
                    case Keycode.MediaNext:
                    case Keycode.MediaFastForward:
                        PlayerControlBridge.FastForwardRequested?.Invoke();
                        return true;
                    case Keycode.DpadUp:
                    case Keycode.DpadDown:
                    case Keycode.Menu:
                        PlayerControlBridge.ToggleControlsRequested?.Invoke();
                        return true;
                }
            }
            return base.OnKeyDown(keyCode, e);
        }

        protected override void OnCreate(Android.OS.Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // SECURITY: Initialize App Signature Guard FIRST (before any blocking)
            // Initialize captures signature data; IsTampered() is checked on Resume
            // to avoid interfering with the Android Lifecycle / splash screen
            AppSignatureGuard.Initialize();

            // The launch intent is routed here, and later intents go through OnNewIntent. Both
            // paths use HandleIntent.
            HandleIntent(Intent);

            // Warm up AdMob off the UI thread on cold launch.
            _ = Task.Run(() => MobileAds.Initialize(this));

            // NOTE: Network capture check is deferred to OnResume()

            PlayerControlBridge.ToggleFullscreenRequested = ToggleFullscreenBars;
            PlayerControlBridge.ToggleOrientationRequested = ToggleOrientation;
            PlayerControlBridge.EnterPipRequested = EnterPictureInPicture;

            // Enable casting. The MediaRouteButton is hidden here and only
            // surfaced (tapped) when the user presses the in-player cast button.
            PlayerControlBridge.ShowCastPickerRequested = () =>
            {
                EnsureCastSetup();
                CastButtonRef?.PerformClick();
            };

            // Defer Google Cast framework setup off the startup critical path.
            Window?.DecorView?.PostDelayed(EnsureCastSetup, 1200);
        }

        private void EnsureCastSetup()
        {
            // Runs at most once per activity instance. Both the delayed post and the picker
            // request call this, and whichever comes first wins. A failed attempt is not retried.
            if (_castSetupAttempted || IsFinishing || IsDestroyed)
                return;

            _castSetupAttempted = true;
            try
            {
                // The route button stays Gone and sized 0x0. It exists only so PerformClick can
                // open the system cast picker from the in-player button.
                var castButton = new MediaRouteButton(this)
                {
                    Visibility = ViewStates.Gone
                };
                Android.Gms.Cast.Framework.CastButtonFactory.SetUpMediaRouteButton(this, castButton);
                AddContentView(castButton, new ViewGroup.LayoutParams(0, 0));
                CastButtonRef = castButton;

                _castManager = new CastManager(this);
            }
            catch (System.Exception) { }
        }

        protected override void OnDestroy()
        {
            // The static references are cleared here so a destroyed activity is not kept alive
            // through CastButtonRef or the bridge delegate.
            _castManager?.Dispose();
            _castManager = null;
            CastButtonRef = null;
            PlayerControlBridge.ShowCastPickerRequested = null;
            base.OnDestroy();
        }

        private bool ToggleFullscreenBars()
        {
            // The returned value is the new state: true means the system bars are now shown.
            _fullscreenBarsForcedVisible = !_fullscreenBarsForcedVisible;
            if (_fullscreenBarsForcedVisible)
                ExitImmersiveMode();
            else
                EnterImmersiveMode();
            return _fullscreenBarsForcedVisible;
        }

        private bool ToggleOrientation()
        {
            // Any orientation other than Landscape, including unspecified or sensor values, is
            // treated as portrait. The method returns true when it has just switched to landscape.
            bool wasPortrait = RequestedOrientation != ScreenOrientation.Landscape;
            RequestedOrientation = wasPortrait ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
            return wasPortrait;
        }

        private void EnterPictureInPicture()
        {
            // Picture-in-picture needs API 26 (O). Below that the call does nothing and the flag
            // stays false.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            var builder = new PictureInPictureParams.Builder();
            try
            {
                // The flag records whether the request was accepted, so OnPause can skip
                // auto-pause during the transition before the mode-changed callback arrives.
                _enteringPictureInPicture = EnterPictureInPictureMode(builder.Build());
            }
            catch (System.Exception) { }
        }

        public override void OnPictureInPictureModeChanged(bool isInPictureInPictureMode, Android.Content.Res.Configuration? newConfig)
        {
            base.OnPictureInPictureModeChanged(isInPictureInPictureMode, newConfig);
            _enteringPictureInPicture = isInPictureInPictureMode;
        }

        protected override void OnNewIntent(Android.Content.Intent? intent)
        {
            base.OnNewIntent(intent);
            HandleIntent(intent);
        }

        public override void OnBackPressed()
        {
            // On the player screen, back is handed to the player when a handler is registered, and
            // the activity is not finished.
            if (IsPlayerScreenActive && PlayerLifecycleBridge.BackRequested is not null)
            {
                PlayerLifecycleBridge.BackRequested.Invoke();
                return;
            }

            base.OnBackPressed();
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            // Regaining focus, for example after a dialog or the notification shade, can bring the
            // bars back. They are hidden again while the player is shown.
            if (hasFocus && IsPlayerScreenActive)
                EnterImmersiveMode();
        }

        public void EnterPlayerMode()
        {
            IsPlayerScreenActive = true;
            RequestedOrientation = ScreenOrientation.Landscape;
            Window?.AddFlags(WindowManagerFlags.KeepScreenOn);
            EnterImmersiveMode();
        }

        public void ExitPlayerMode()
        {
            IsPlayerScreenActive = false;
            RequestedOrientation = ScreenOrientation.Portrait;
            Window?.ClearFlags(WindowManagerFlags.KeepScreenOn);
            ExitImmersiveMode();
        }

        private void ExitImmersiveMode()
        {
            if (Window == null) return;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                // From API 30 (R), the window insets API is used. Older versions fall back to the
                // deprecated system UI flags.
                Window.SetDecorFitsSystemWindows(true);
                Window.InsetsController?.Show(WindowInsets.Type.SystemBars());
            }
            else
            {
#pragma warning disable CS0618
                Window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
#pragma warning restore CS0618
            }
        }

        protected override void OnPause()
        {
            // Order matters: the picture-in-picture checks come before SuppressAutoPause, so the
            // suppress flag is left untouched while in picture-in-picture.
            base.OnPause();
            // Skip auto-pause when entering/inside PiP mode — the player surface
            // must keep running so the picture-in-picture window shows real frames.
            // Two signals so we don't miss the transition:
            //  1. _enteringPictureInPicture  — set from EnterPictureInPictureMode(),
            //     cleared on resume or when PiP ends.
            //  2. IsInPictureInPictureMode   — belt-and-suspenders for slow ROMs that may
            //     call OnPictureInPictureModeChanged slightly out of order.
            if (_enteringPictureInPicture
                || (Build.VERSION.SdkInt >= BuildVersionCodes.O && IsInPictureInPictureMode))
            {
                return;
            }

            if (PlayerLifecycleBridge.SuppressAutoPause)
            {
                // Skip pause once — caller (e.g. quality-switch recreate) will restore state.
                return;
            }
            PlayerLifecycleBridge.PauseRequested?.Invoke();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Clearing here means a picture-in-picture request that never produced a mode change
            // cannot block auto-pause on a later pause.
            _enteringPictureInPicture = false;
            PlayerLifecycleBridge.ResumeRequested?.Invoke();
            // Check for network capture blocking on EVERY resume (not just first launch)
            // This ensures the guard catches capture started while app is in background,
            // and we re-verify VPN status every time user brings app to foreground
            BlockIfNetworkBeingCaptured();

            // SECURITY: Re-verify APK signature every time user returns to the app.
            // This catches attackers who install the patched APK and re-open it after
            // the initial launch check. We check on resume (not startup) to avoid
            // blocking the splash screen and breaking the Android Lifecycle.
            BlockIfAppSignatureTampered();
        }

        private void BlockIfNetworkBeingCaptured()
        {
            // Check if network traffic is being captured by custom CA cert or debugging proxy
            var guard = new NetworkCaptureGuard();
            // A new guard instance is created on every check, so no result is cached between
            // resumes.
            if (!guard.IsNetworkBeingCaptured())
                return;

            // Network capture (custom CA or debugging proxy) is not permitted
            new AlertDialog.Builder(this)
                .SetTitle("تعذر تشغيل التطبيق")
                .SetMessage("تم رصد أداة مراقبة شبكة (VPN، بروكسي أو ما شابه Network Capture) أثناء التشغيل. يرجى إغلاقها وإعادة فتح التطبيق.")
                .SetCancelable(false)
                .SetPositiveButton("إغلاق", (_, _) =>
                {
                    // FinishAffinity closes every activity in the task, and Exit(0) then ends the
                    // process. The dialog cannot be cancelled, so closing the app is the only way
                    // out.
                    FinishAffinity();
                    Java.Lang.JavaSystem.Exit(0);
                })
                .Show();
        }

        private void BlockIfAppSignatureTampered()
        {
            // SECURITY: Check if APK signature has been modified (patched/injected)
            // Check on resume (not at splash screen) so we don't break the Android Lifecycle
            if (!AppSignatureGuard.IsTampered())
                return;

            // Show blocking dialog for tampered APK
            new AlertDialog.Builder(this)
                .SetTitle("تعذر تشغيل التطبيق")
                .SetMessage("تم رصد أن نسخة التطبيق معدّلة. يرجى تثبيت نسخة رسمية من المصدر الأصلي.")
                .SetCancelable(false)
                .SetPositiveButton("إغلاق", (_, _) =>
                {
                    FinishAffinity();
                    // Kill the process immediately
                    Java.Lang.JavaSystem.Exit(0);
                })
                .Show();
        }

        private void EnterImmersiveMode()
        {
            if (Window == null) return;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                // The window is laid out edge to edge under the hidden bars. A swipe shows them
                // briefly without leaving immersive mode.
                Window.SetDecorFitsSystemWindows(false);
                var insetsController = Window.InsetsController;
                if (insetsController != null)
                {
                    insetsController.Hide(WindowInsets.Type.SystemBars());
                    insetsController.SystemBarsBehavior = (int)
                        WindowInsetsControllerBehavior.ShowTransientBarsBySwipe;
                }
            }
            else
            {
#pragma warning disable CS0618
                // Sticky immersive, with the layout flags, keeps the content size stable while the
                // bars are hidden and shown.
                Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(
                    SystemUiFlags.Fullscreen
                    | SystemUiFlags.HideNavigation
                    | SystemUiFlags.ImmersiveSticky
                    | SystemUiFlags.LayoutFullscreen
                    | SystemUiFlags.LayoutHideNavigation
                    | SystemUiFlags.LayoutStable);
#pragma warning restore CS0618
            }
        }

        private static void HandleIntent(Android.Content.Intent? intent)
        {
            var data = intent?.DataString;
            // Launches with no data, such as the launcher or leanback entries, end here. Only
            // absolute URIs are routed. Relative or malformed strings are ignored.
            if (string.IsNullOrEmpty(data)) return;
            if (Uri.TryCreate(data, UriKind.Absolute, out var uri))
                DeepLinkRouter.HandleUri(uri);
        }
    }
}
