/*
 * Sets up the Android application at process start by registering it with the current-activity
 * plugin and then making sure dependencies are registered.
 */
using System;
using Android.Runtime;

namespace WebScan.Android
{
    [Application]
    public class WebScanApplication : global::Android.App.Application
    {
        /// <summary>
        /// Xamarin.Android calls this constructor to wrap the Java-side application instance.
        /// </summary>
        protected WebScanApplication(IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer) { }

        public override void OnCreate()
        {
            base.OnCreate();
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this);

            DependencyRegistrator.EnsureDependenciesRegistration();
        }

    }
}
