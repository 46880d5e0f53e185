namespace WebScan.Android;

/// <summary>
/// The size of the app's display in pixels.
/// </summary>
public static class DisplayAppSize
{
    public static int Width => global::Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels;

    public static int Height => global::Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels;
}
