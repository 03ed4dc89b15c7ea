// Stands in for Microsoft.Maui.ApplicationModel.Platform.CurrentActivity (Android only), as a C# 14 static extension
// on the Platform class that net10.0 MAUI has: the activity created or resumed last.
using Android.App;

namespace Microsoft.Maui.ApplicationModel;

public static class PlatformCurrentActivity
{
    extension(Platform)
    {
        public static Activity? CurrentActivity => Activity.Current;
    }
}
