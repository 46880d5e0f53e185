/*
 * Mentions View.Visibility inside a [Preserve] class, so the Android linker keeps that member in
 * the build.
 */
using Android.Runtime;
using Android.Views;

namespace WebScan.Android
{
    [Preserve]
    public static class DependencyPreserver
    {
        public static void Preserve()
        {
            global::Android.Views.View viewForPreserveDependencies = null;
            viewForPreserveDependencies.Visibility = ViewStates.Visible;
        }
    }
}
