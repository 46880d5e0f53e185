// Stand-in of the device's camera hardware: the frames and the next photo that the device is handed, and the torch.
using System.Reactive.Subjects;
using RoutiGo.Mobile.Camera.Platforms.Android.Models;

namespace Android.Hardware
{
    public static class DeviceCamera
    {
        public static Subject<CameraFrame> Frames { get; } = new Subject<CameraFrame>();

        public static bool Torch { get; set; }

        public static byte[] Photo { get; set; }

        public static byte[] TakePhoto() => Photo;
    }
}
