// Stand-in of the Java bridge and small Android namespaces (Java.Lang, Android.Runtime, Javax.Xml.Transform, Android.Webkit, ...) for running the app off-device.
using System;
using System.IO;
using System.Net.Http;
using Android.App;

namespace Java.Lang
{
    public class Object
    {
        public static explicit operator string(Object o) => o?.ToString();
    }

    public class String(string value) : Object
    {
        public override string ToString() => value;
    }

    public class Class : Object
    {
        /// <summary>
        /// The type is ignored and a new empty Class comes back, where Android returns the Java
        /// class bound to that type.
        /// </summary>
        public static Class FromType(Type type) => new();
    }

    public class Exception(string message) : System.Exception(message) { }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer }

    public class PreserveAttribute : Attribute { }

    public class RaiseThrowableEventArgs(Exception exception) : EventArgs
    {
        public Exception Exception => exception;
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        // True when a handler took the exception.
        internal static bool Raise(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }
}

namespace Javax.Xml.Transform
{
    public class ErrorEventArgs : EventArgs { }
    public class FatalErrorEventArgs : EventArgs { }
    public class WarningEventArgs : EventArgs { }

    public class Transformer : Java.Lang.Object
    {
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<FatalErrorEventArgs> FatalError;
        public event EventHandler<WarningEventArgs> Warning;
    }

    public class TransformerFactory : Java.Lang.Object
    {
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<FatalErrorEventArgs> FatalError;
        public event EventHandler<WarningEventArgs> Warning;
    }
}

namespace Android
{
    // Android's own resources; the app only aliases the name.
    public class Resource { }
}

namespace Android.Text
{
    public enum InputTypes { ClassText = 1 }
}

namespace Android.Graphics
{
    /// <summary>
    /// Only the top inset is kept here; Android's Insets also carries left, right and bottom.
    /// </summary>
    public class Insets(int top) : Java.Lang.Object
    {
        public int Top => top;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable(string name) : Java.Lang.Object
    {
        public string Name => name;
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    /// <summary>
    /// Width and height are dropped in this stub; Android's Size keeps them as Width and Height.
    /// </summary>
    public class Size(int width, int height) : Java.Lang.Object { }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels => Device.ScreenWidth;
        public int HeightPixels => Device.ScreenHeight;
    }
}

namespace Android.Net
{
    public class Uri(string text) : Java.Lang.Object
    {
        public override string ToString() => text;
    }
}

namespace Android.Hardware.Camera2
{
    public enum FlashMode { Off, Torch = 2 }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, Next = 5, Done = 6 }
    public enum HideSoftInputFlags { None }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Always returns false and hides nothing here; Android returns true when the request to
        /// hide the keyboard was taken.
        /// </summary>
        public bool HideSoftInputFromWindow(object windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Webkit
{
    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    class WebResourceRequest(string url) : Java.Lang.Object, IWebResourceRequest
    {
        public Android.Net.Uri Url { get; } = new(url);
    }

    public class WebResourceResponse(string mimeType, string encoding, Stream data) : Java.Lang.Object
    {
        public Stream Data => data;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    // Loads off the main thread through its client (plainly when the client gives nothing, with an error page when that fails), keeps the page text, then reports the page finished.
    public class WebView(Content.Context context = null) : Widget.FrameLayout(context)
    {
        WebViewClient _client = new();
        string _page;
        public string Page { get => _page; private set => Set(ref _page, value); }
        public void SetWebViewClient(WebViewClient client) => _client = client;

        public void LoadUrl(string url) => Device.Background(() =>
        {
            var stream = _client.ShouldInterceptRequest(this, new WebResourceRequest(url))?.Data;
            string text;
            try
            {
                using var data = stream ?? new HttpClient().GetAsync(url).Result.Content.ReadAsStream();
                text = new StreamReader(data).ReadToEnd();
            }
            catch (AggregateException e) when (stream == null)
            {
                text = "Webpage not available: " + e.InnerException?.Message;
            }
            Device.Post(() => { Page = text; _client.OnPageFinished(this, url); });
        });
    }
}
