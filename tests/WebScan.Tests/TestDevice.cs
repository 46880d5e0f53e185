using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.App;
using Android.Hardware;
using Microsoft.AspNetCore.Builder;
using RoutiGo.Mobile.Camera.Platforms.Android.Models;
using WebScan.Stubs.Host;
using ZXing;
using ZXing.Common;

namespace WebScan.Tests
{
    [CollectionDefinition("device", DisableParallelization = true)]
    public class DeviceCollection
    {
    }

    /// <summary>
    /// The app on the device with the server's replacement, as the README's start command runs them.
    /// </summary>
    public static class TestDevice
    {
        /// <summary>
        /// On the device the app runs as on a phone, not as in a unit test runner.
        /// </summary>
        private class PhoneMode : Splat.IModeDetector
        {
            public bool? InUnitTestRunner() => false;
        }

        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "webscan-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Accounts = Path.Combine(Folder, "accounts.txt");
        public static readonly string Uploads = Path.Combine(Folder, "uploads");
        private static readonly string Url;
        private static WebApplication _server;

        static TestDevice()
        {
            Splat.ModeDetector.OverrideModeDetector(new PhoneMode());
            Directory.CreateDirectory(Folder);
            WriteAccounts();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            Environment.SetEnvironmentVariable("WEBSCAN_SERVER", Url);
            Environment.SetEnvironmentVariable("WEBSCAN_ACCOUNTS", Accounts);
            Environment.SetEnvironmentVariable("WEBSCAN_CACHE", Path.Combine(Folder, "cache"));
            StartServer();
        }

        public static void WriteAccounts() =>
            File.WriteAllText(Accounts, "ann@example.com secret1 Ann Lee\nbob@example.com hunter22 Bob Stone\n");

        public static void StartServer() => _server = Stubs.Server.Server.Start(Url, Accounts, Uploads);

        public static void StopServer() => _server.StopAsync().Wait();

        /// <summary>
        /// Starts the app anew on a device with its network on and no Google account.
        /// </summary>
        public static void Start()
        {
            Device.Online = true;
            DeviceCamera.Torch = false;
            Firebase.Auth.FirebaseAuth.Instance.SignOut();
            if (Directory.Exists(Path.Combine(Folder, "cache")))
                Directory.Delete(Path.Combine(Folder, "cache"), true);
            Environment.SetEnvironmentVariable("WEBSCAN_GOOGLE_ACCOUNT", null);
            Device.Start(typeof(WebScan.Android.WebScanApplication).Assembly);
        }

        /// <summary>
        /// Gives the device the input lines and returns what the last one printed.
        /// </summary>
        public static string Run(params string[] lines)
        {
            var printed = "";
            foreach (var line in lines)
                printed = Program.Run(line);
            return printed;
        }

        public static void LogIn(string email = "ann@example.com", string password = "secret1")
        {
            Start();
            Run($"type Username {email}", $"type Password {password}", "tap LoginButton");
            Await<WebScan.Android.MainActivity>();
        }

        /// <summary>
        /// Work that the app starts on the thread pool is not the device's, so this waits for its screen.
        /// </summary>
        public static void Await<TActivity>() => Until(() => Device.Current is TActivity && Device.Activities.Count == 1);

        public static void Until(Func<bool> condition)
        {
            for (var tries = 0; tries < 200 && !condition(); tries++)
                System.Threading.Thread.Sleep(50);
            Device.Quiet();
        }

        /// <summary>
        /// A camera frame of 640x480 with a CODE 128 barcode whose top edge is at the given row.
        /// </summary>
        public static CameraFrame Frame(string barcode, int top = 200)
        {
            var matrix = new MultiFormatWriter().encode(barcode, BarcodeFormat.CODE_128, 400, 80);
            var pixels = Enumerable.Repeat((byte)255, 640 * 480).ToArray();
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++)
                    if (matrix[x, y])
                        pixels[(top + y) * 640 + 120 + x] = 0;
            return new CameraFrame(pixels, 640, 480);
        }

        public static void Show(CameraFrame frame) => Device.Run(() => DeviceCamera.Frames.OnNext(frame));
    }
}
