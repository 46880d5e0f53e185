using Android.Views;
using Plugin.CurrentActivity;

namespace WebScan.Android.View;

/// <summary>
/// A gesture can bring the system bars back, so immersive mode is restored after each one.
/// </summary>
public class FullScreenGestureListener : GestureDetector.SimpleOnGestureListener
{
    public override bool OnDown(MotionEvent e)
    {
        CrossCurrentActivity.Current.Activity?.SetImmersiveStickyMode();
        return false;
    }
}
