// Stands in for AndroidX.AppCompat.App.AppCompatActivity.
namespace AndroidX.AppCompat.App;

/// <summary>Activity base with the support-library action bar and theming.</summary>
public class AppCompatActivity : Android.App.Activity { }
