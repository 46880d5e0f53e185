using Android.App;
using Android.Views;

namespace WebScan.Android;

public static class ImmersiveMode
{
    /// <summary>
    /// Hides the status and navigation bars; they come back for a moment on a swipe from the edge.
    /// </summary>
    public static void SetImmersiveStickyMode(this Activity activity)
    {
        activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.ImmersiveSticky |
            SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen | SystemUiFlags.LayoutStable |
            SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen);
    }
}
