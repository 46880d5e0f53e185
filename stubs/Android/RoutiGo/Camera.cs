// Replacement of the maker's camera and scan library, Android part: the camera service on the device's camera, and the ZXing scanner.
using System;
using System.Drawing;
using System.Reactive.Linq;
using Android.Content;
using Android.Hardware;
using Android.Hardware.Camera2;
using Android.Util;
using Android.Views;
using ReactiveUI.AndroidX;
using RoutiGo.Mobile.Camera.Models;
using RoutiGo.Mobile.Camera.Platforms.Android.Models;
using RoutiGo.Mobile.Camera.Platforms.Android.Models.Views;
using RoutiGo.Mobile.Camera.Platforms.Android.Services;
using RoutiGo.Mobile.Camera.Services.Interfaces;
using RoutiGo.Mobile.Scan.Services.Interfaces;
using ZXing;

namespace RoutiGo.Mobile.Camera.Platforms.Android.Models
{
    /// <summary>A grayscale camera frame, one byte a pixel.</summary>
    public record CameraFrame(byte[] Luminance, int Width, int Height);
}

namespace RoutiGo.Mobile.Camera.Platforms.Android.Models.Views
{
    public class AutoFitTextureView(Context context, IAttributeSet attrs) : TextureView(context, attrs)
    {
    }
}

namespace RoutiGo.Mobile.Camera.Platforms.Android.Services
{
    /// <summary>The camera's preview frames while it runs, and its torch.</summary>
    public class AndroidCameraService
    {
        private bool _running;

        public IObservable<CameraFrame> Frames => DeviceCamera.Frames.Where(_ => _running);

        public FlashMode PreviewFlashMode
        {
            get => DeviceCamera.Torch ? FlashMode.Torch : FlashMode.Off;
            set => DeviceCamera.Torch = value == FlashMode.Torch;
        }

        public void Start(AutoFitTextureView view, Views.SmartSize previewSize) => _running = view != null;

        // A closed camera lets its torch go out.
        public void Stop() => _running = DeviceCamera.Torch = false;
    }

    public class MediaService : IMediaService
    {
        /// <summary>Completes without a photo when the camera has none to give.</summary>
        public IObservable<MediaFile> TakePhoto() => Observable.Start(DeviceCamera.TakePhoto)
                                                               .Where(bytes => bytes != null)
                                                               .Select(bytes => new MediaFile { Bytes = bytes });
    }
}

namespace RoutiGo.Mobile.Camera.Platforms.Android.Views
{
    public record SmartSize(int Width, int Height);

    /// <summary>Runs the camera for the view of GetCameraView() while the fragment is resumed.</summary>
    public abstract class BaseCameraFragment<TViewModel> : ReactiveFragment<TViewModel> where TViewModel : class
    {
        protected AndroidCameraService AndroidCameraService { get; } = new AndroidCameraService();

        protected abstract AutoFitTextureView GetCameraView();

        protected abstract SmartSize PreviewSize { get; }

        public override void OnResume()
        {
            base.OnResume();
            AndroidCameraService.Start(GetCameraView(), PreviewSize);
        }

        public override void OnPause()
        {
            AndroidCameraService.Stop();
            base.OnPause();
        }
    }
}

namespace RoutiGo.Mobile.Scan.Platforms.Android
{
    /// <summary>
    /// Reads barcodes with ZXing inside RecognitionFrame, given in fractions of the camera view.
    /// </summary>
    public class ZXingScanService(IObservable<CameraFrame> frames) : IScanService
    {
        private readonly BarcodeReaderGeneric _reader = new BarcodeReaderGeneric { Options = { TryHarder = true } };

        public RectangleF RecognitionFrame { get; set; } = new RectangleF(0, 0, 1, 1);

        public IObservable<string> Barcodes => frames.Select(Decode).Where(barcode => barcode != null);

        private string Decode(CameraFrame frame)
        {
            var left = Math.Clamp((int)(RecognitionFrame.X * frame.Width), 0, frame.Width);
            var top = Math.Clamp((int)(RecognitionFrame.Y * frame.Height), 0, frame.Height);
            var width = Math.Clamp((int)(RecognitionFrame.Width * frame.Width), 0, frame.Width - left);
            var height = Math.Clamp((int)(RecognitionFrame.Height * frame.Height), 0, frame.Height - top);
            if (width == 0 || height == 0)
                return null;

            return _reader.Decode(new PlanarYUVLuminanceSource(frame.Luminance, frame.Width, frame.Height,
                                                               left, top, width, height, false))?.Text;
        }
    }
}
