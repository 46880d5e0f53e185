// Stand-in of AndroidX AppCompat, Core, the CameraX shells, and Material for running the app off-device.
using System;
using Android.App;
using Android.Content;
using RoutiGo.Mobile.Scan.Contracts.Events;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Fragment.App.FragmentActivity { }

    public class AlertDialog(Context context) : Dialog(context)
    {
        string _title, _message;
        (string Text, EventHandler<DialogClickEventArgs> Handler) _positive, _negative;

        // A button answers through its handler, then closes the dialog.
        internal void Click(bool positive)
        {
            var (text, handler) = positive ? _positive : _negative;
            if (text == null) throw new InvalidOperationException("The dialog has no such button");
            handler?.Invoke(this, new());
            Dismiss();
        }

        internal override string Describe() => _title == null && _message == null ? base.Describe()
            : $"\"{_title}\" \"{_message}\"" + (_positive.Text == null ? "" : $" [{_positive.Text}]") + (_negative.Text == null ? "" : $" [{_negative.Text}]");

        public class Builder(Context context) : Java.Lang.Object
        {
            readonly AlertDialog _dialog = new(context);
            public Builder SetCancelable(bool cancelable) { _dialog.SetCancelable(cancelable); return this; }
            public Builder SetTitle(string title) { _dialog._title = title; return this; }
            public Builder SetMessage(string message) { _dialog._message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog._positive = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog._negative = (text, handler); return this; }
            public AlertDialog Show() { _dialog.Show(); return _dialog; }
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat { }
}

// CameraX as the file-scanning dialog names it; the camera work fills these shells.
namespace AndroidX.Camera.Core
{
    public static class AspectRatio { public const int Ratio43 = 0; }
    public static class CameraSelector { public const int LensFacingFront = 0, LensFacingBack = 1; }
    public interface ICameraInfo { }
    public interface ICameraControl { ICameraInfo CameraInfo { get; } }
    public interface ISurfaceProvider { }

    public interface IPreview
    {
        int TargetRotation { get; set; }
        void SetSurfaceProvider(ISurfaceProvider surfaceProvider);
    }

    public class CameraInfo(int lensFacing) : Java.Lang.Object, ICameraInfo { }

    public class CameraControl(ICameraInfo cameraInfo) : Java.Lang.Object, ICameraControl
    {
        public ICameraInfo CameraInfo => cameraInfo;
    }

    public class Preview : Java.Lang.Object, IPreview
    {
        public int TargetRotation { get; set; }
        public ISurfaceProvider SurfaceProvider { get; private set; }
        public void SetSurfaceProvider(ISurfaceProvider surfaceProvider) => SurfaceProvider = surfaceProvider;
    }

    public class PreviewBuilder : Java.Lang.Object
    {
        /// <summary>
        /// Both setters ignore their argument, and Build gives a bare Preview. CameraX's
        /// Preview.Builder, by contrast, applies the ratio and rotation to the preview it builds.
        /// </summary>
        public PreviewBuilder SetTargetAspectRatio(int aspectRatio) => this;
        public PreviewBuilder SetTargetRotation(int rotation) => this;
        public IPreview Build() => new Preview();
    }

    public class ImageAnalysis : Java.Lang.Object
    {
        public const int StrategyKeepOnlyLatest = 0, OutputImageRgba8888 = 2;
        public int TargetRotation { get; set; }
        private FileCapturedEventArgs _snapshot;
        public ICameraControl CameraControl { get; private set; }
        // The image that was stabilized last.
        public IObservable<FileCapturedEventArgs> SuperpositionSnapshot => System.Reactive.Linq.Observable.Return(_snapshot);
        public event EventHandler<FileCapturedEventArgs> ImageStabilized;

        // Once bound to a camera, each frame that the device's camera is handed is a stabilized image.
        public void Bind(ICameraControl cameraControl)
        {
            if (CameraControl == null)
                Android.Hardware.DeviceCamera.Frames.Subscribe(frame =>
                    ImageStabilized?.Invoke(this, _snapshot = FileCapturedEventArgs.FromFrame(frame)));
            CameraControl = cameraControl;
        }

        public class Builder : Java.Lang.Object
        {
            /// <summary>
            /// Every setter here ignores its argument. CameraX's ImageAnalysis.Builder, by
            /// contrast, sets the ratio, rotation, resolution, backpressure strategy and output
            /// format of the analysis it builds.
            /// </summary>
            public Builder SetTargetAspectRatio(int aspectRatio) => this;
            public Builder SetTargetRotation(int rotation) => this;
            public Builder SetTargetResolution(Android.Util.Size size) => this;
            public Builder SetBackpressureStrategy(int strategy) => this;
            public Builder SetOutputImageFormat(int format) => this;
            public ImageAnalysis Build() => new();
        }
    }
}

namespace AndroidX.Camera.View
{
    public class PreviewView(Context context = null) : Android.Widget.FrameLayout(context)
    {
        /// <summary>
        /// Gives null in this stub, whereas CameraX's PreviewView hands out a surface provider that
        /// draws the preview.
        /// </summary>
        public Core.ISurfaceProvider CreateSurfaceProvider(Core.ICameraInfo cameraInfo) => null;
    }
}

namespace Google.Android.Material.Button
{
    public class MaterialButton(Context context = null) : global::Android.Widget.Button(context) { }
}
