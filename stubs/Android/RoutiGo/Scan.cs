// Replacement of the maker's file-scanning library: the contracts and services that ScanningFileDialog uses, with working code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware;
using Android.Views;
using AndroidX.Camera.Core;
using Plugin.CurrentActivity;
using RoutiGo.Mobile.Camera.Platforms.Android.Models;
using RoutiGo.Mobile.Scan.Contracts.Events;
using RoutiGo.Mobile.Scan.Contracts.Requests;
using RoutiGo.Mobile.Scan.Domain.Interfaces;
using RoutiGo.Mobile.Scan.Interfaces;
using ZXing;

namespace RoutiGo.Mobile.Scan.Contracts.Events
{
    public class FileData(Stream original)
    {
        public Stream Original { get; } = original;
    }

    /// <summary>A still image that the camera captured, kept as a grayscale PGM file.</summary>
    public class FileCapturedEventArgs : EventArgs
    {
        public string FilePath { get; set; }
        public FileData FileData { get; set; }
        public string Category { get; set; }
        public string Type { get; set; }

        public static FileCapturedEventArgs FromFrame(CameraFrame frame)
        {
            var path = Path.Combine(Path.GetTempPath(), $"capture-{Guid.NewGuid():N}.pgm");
            var header = System.Text.Encoding.ASCII.GetBytes($"P5\n{frame.Width} {frame.Height}\n255\n");
            using (var file = File.Create(path))
            {
                file.Write(header);
                file.Write(frame.Luminance);
            }

            return new FileCapturedEventArgs
            {
                FilePath = path, FileData = new FileData(new MemoryStream(File.ReadAllBytes(path))),
                Category = "document", Type = "image/x-portable-graymap"
            };
        }
    }
}

namespace RoutiGo.Mobile.Scan.Contracts.Requests
{
    public class ScanningFileRequest
    {
        public string FilePath { get; set; }
        public FileData FileData { get; set; }
        public string Category { get; set; }
        public string Type { get; set; }
    }
}

namespace RoutiGo.Mobile.Scan.Domain.Interfaces
{
    public interface IScanningResult
    {
        bool IsValid { get; }
        IReadOnlyDictionary<string, string> Mappings { get; }
    }
}

namespace RoutiGo.Mobile.Scan.Interfaces
{
    public class ScanningFileResult
    {
        public string FilePath { get; set; }
        public string Barcode { get; set; }
    }

    public interface IScanningService
    {
        IObservable<IScanningResult> Process(ScanningFileRequest request);
    }

    public interface IFileProcessingService
    {
        IObservable<ScanningFileResult> PickedFile { get; }
        IObservable<ScanningFileResult> SelectFile(IReadOnlyDictionary<string, string> mappings);
    }

    /// <summary>Accepts a captured document that holds a barcode, and maps it to its file.</summary>
    public class BarcodeScanningService : IScanningService
    {
        private record Result(bool IsValid, IReadOnlyDictionary<string, string> Mappings) : IScanningResult;

        public IObservable<IScanningResult> Process(ScanningFileRequest request) => Observable.Start(() =>
        {
            var frame = ReadPgm(File.ReadAllBytes(request.FilePath));
            var barcode = new BarcodeReaderGeneric { Options = { TryHarder = true } }
                .Decode(new PlanarYUVLuminanceSource(frame.Luminance, frame.Width, frame.Height, 0, 0,
                                                     frame.Width, frame.Height, false))?.Text;
            return (IScanningResult)new Result(barcode != null, barcode == null
                ? null
                : new Dictionary<string, string> { ["barcode"] = barcode, ["file"] = request.FilePath });
        }, Device.Pool);

        /// <summary>Reads a binary grayscale PGM file (P5, 8 bits).</summary>
        public static CameraFrame ReadPgm(byte[] bytes)
        {
            var fields = new List<string>();
            var position = 0;
            while (fields.Count < 4)
            {
                while (char.IsWhiteSpace((char)bytes[position])) position++;
                var start = position;
                while (!char.IsWhiteSpace((char)bytes[position])) position++;
                fields.Add(System.Text.Encoding.ASCII.GetString(bytes, start, position - start));
            }

            int width = int.Parse(fields[1]), height = int.Parse(fields[2]);
            return new CameraFrame(bytes[(position + 1)..(position + 1 + width * height)], width, height);
        }
    }

    public class FileProcessingService : IFileProcessingService
    {
        public IObservable<ScanningFileResult> PickedFile { get; } = Observable.Never<ScanningFileResult>();

        public IObservable<ScanningFileResult> SelectFile(IReadOnlyDictionary<string, string> mappings) =>
            Observable.Return(new ScanningFileResult { FilePath = mappings["file"], Barcode = mappings["barcode"] });
    }
}

namespace RoutiGo.Mobile.Camera.Interfaces
{
    public interface IWindowManagerService
    {
        event EventHandler<int> OrientationChanged;
        void LockOrientation(SurfaceOrientation orientation);
        void UnLockOrientation();
    }

    public interface ICameraService
    {
        int AspectRatio { get; }
        IObservable<Unit> InitializeAsync(Dialog dialog, IPreview preview, int width, int height, int lens, ImageAnalysis imageAnalysis);
        int? ChangeLens(Dialog dialog, IPreview preview, int width, int height, ImageAnalysis imageAnalysis);
        int GetCurrentLens();
        void OnOff();
        bool HasFlash(ImageAnalysis imageAnalysis);
        bool GetFlashMode(ImageAnalysis imageAnalysis);
    }

    /// <summary>Locks the current activity's orientation.</summary>
    public class WindowManagerService : IWindowManagerService
    {
        public event EventHandler<int> OrientationChanged;

        public void LockOrientation(SurfaceOrientation orientation) =>
            CrossCurrentActivity.Current.Activity.RequestedOrientation =
                orientation is SurfaceOrientation.Rotation0 or SurfaceOrientation.Rotation180
                    ? ScreenOrientation.Portrait
                    : ScreenOrientation.Landscape;

        public void UnLockOrientation() =>
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Unspecified;
    }

    /// <summary>Binds the analysis use case to the device's camera; only the back lens has a flash.</summary>
    public class CameraService : ICameraService
    {
        private int _lens;

        public int AspectRatio => AndroidX.Camera.Core.AspectRatio.Ratio43;

        public IObservable<Unit> InitializeAsync(Dialog dialog, IPreview preview, int width, int height, int lens,
                                                 ImageAnalysis imageAnalysis) => Observable.Start(() =>
        {
            _lens = lens;
            imageAnalysis.Bind(new CameraControl(new CameraInfo(lens)));
        }, Device.Pool);

        public int? ChangeLens(Dialog dialog, IPreview preview, int width, int height, ImageAnalysis imageAnalysis)
        {
            _lens = _lens == CameraSelector.LensFacingBack ? CameraSelector.LensFacingFront : CameraSelector.LensFacingBack;
            DeviceCamera.Torch = false;
            imageAnalysis.Bind(new CameraControl(new CameraInfo(_lens)));
            return _lens;
        }

        public int GetCurrentLens() => _lens;

        public void OnOff() => DeviceCamera.Torch = !DeviceCamera.Torch;

        public bool HasFlash(ImageAnalysis imageAnalysis) => _lens == CameraSelector.LensFacingBack;

        public bool GetFlashMode(ImageAnalysis imageAnalysis) => DeviceCamera.Torch;
    }
}
