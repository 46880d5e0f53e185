/*
 * Feeds every touch, intercepted ones included, to a gesture detector, and always returns false so
 * nothing is consumed or intercepted.
 */
using Android.Content;
using Android.Views;

namespace WebScan.Android.View;

public class FullScreenGestureService(Context? context) : AbstractGestureService(context!)
{
    private readonly GestureDetector? _gestureDetector = new GestureDetector(context!, new FullScreenGestureListener());

    public override bool OnTouchEvent(MotionEvent? e)
    {
        _gestureDetector!.OnTouchEvent(e!);
        return false;
    }

    public override bool OnInterceptTouchEvent(MotionEvent? ev)
    {
        OnTouchEvent(ev);
        return false;
    }
}
