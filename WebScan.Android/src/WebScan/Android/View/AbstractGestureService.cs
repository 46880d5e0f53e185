using Android.Content;
using Android.Widget;

namespace WebScan.Android.View;

/// <summary>
/// A layout that watches the touches that pass through it.
/// </summary>
public abstract class AbstractGestureService(Context context) : FrameLayout(context)
{
}
