// Stand-in of Android's content and OS types (Android.Content, Android.OS) for running the app off-device.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTask = 0x8000, NewTask = 0x10000000 }

    public class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard", InputMethodService = "input_method";
        public PackageManager PackageManager { get; } = new();
        public string PackageName => Device.PackageName;
        public Resources Resources { get; } = new();
        public Resources.Theme Theme { get; } = new();
        public Display Display => Device.Display;
        /// <summary>
        /// Names other than the clipboard and input method give null here, where Android returns
        /// the matching system service; each input method request makes a new manager.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == ClipboardService ? Device.Clipboard : name == InputMethodService ? new InputMethodManager() : null;
        public virtual void StartActivity(Intent intent) => Device.StartActivity(intent);
    }

    public class Intent : Java.Lang.Object
    {
        public Intent() { }
        public Intent(Context packageContext, Type type) => Component = type;
        internal Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; private set; }
        public Intent PutExtra(string name, string value) { (Extras ??= new()).PutString(name, value); return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
    }

    public class DialogClickEventArgs : EventArgs { }

    public class ClipData(string text) : Java.Lang.Object
    {
        public string Text => text;
        public static ClipData NewPlainText(string label, Java.Lang.Object text) => new(text?.ToString());
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object { }

    public class Resources : Java.Lang.Object
    {
        // Dimensions of the libraries that the app names (AppCompat), in px at density 1.
        static readonly Dictionary<string, float> LibraryDimensions = new() { ["abc_edit_text_inset_bottom_material"] = 7 };
        public class Theme : Java.Lang.Object { }
        public class NotFoundException(string message) : Java.Lang.Exception(message) { }
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new();
        /// <summary>
        /// Only names in LibraryDimensions have a size; any other dimension, the app's own
        /// included, throws NotFoundException, where Android returns its pixel size.
        /// </summary>
        public float GetDimension(int id) => LibraryDimensions.TryGetValue(Device.Name("Dimension", id) ?? "", out var px) ? px : throw new NotFoundException($"Resource ID #0x{id:x}");
        public Drawable GetDrawable(int id, Theme theme) => new(Device.Name("Drawable", id) ?? throw new NotFoundException($"Resource ID #0x{id:x}"));
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; init; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public class NameNotFoundException(string message) : Java.Lang.Exception(message) { }
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            packageName == Device.PackageName ? new() { VersionName = Device.VersionName } : throw new NameNotFoundException(packageName);
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at API level 30 here, where Android reports the device's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new();
        public void PutString(string key, string value) => Map[key] = value;
        public string GetString(string key) => Map.GetValueOrDefault(key) as string;
        public bool ContainsKey(string key) => Map.ContainsKey(key);
    }
}
