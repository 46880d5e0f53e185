/*
 * Drives the scanning screen on the device with generated camera frames: which frames open the
 * confirmation page, the torch, restoring the page, and what happens when the server is stopped.
 * Photo upload is covered too, along with the logout that follows when the signed-in account
 * disappears from the accounts file. Each test that stops the server or rewrites accounts puts it
 * back in a finally block, because the tests share one server and one accounts file and run one at
 * a time.
 */
using System.IO;
using Android.App;
using Android.Hardware;
using WebScan.Android.View;
using WebScan.Resources;

namespace WebScan.Tests
{
    /// <summary>
    /// Scanning, the confirmation page and its photo, after a login on the device.
    /// </summary>
    [Collection("device")]
    public class ScanningTests
    {
        /// <summary>
        /// Starts from a fresh login, shows one frame with the barcode at the default top row 200,
        /// and returns the screen as printed after the scan.
        /// </summary>
        private static string Scan(string barcode)
        {
            TestDevice.LogIn();
            TestDevice.Show(TestDevice.Frame(barcode));
            return TestDevice.Run("screen");
        }

        [Fact]
        public void OnlyABarcodeInsideTheCaptureFrameOpensItsPageAndTheTorchSwitches()
        {
            TestDevice.LogIn();
            // In a 640x480 frame the 80-row barcode covers rows 20–99 here and rows 380–459 below.
            // Neither position may leave the scanning fragment, while the default rows 200–279 do.
            TestDevice.Show(TestDevice.Frame("PKG-OUT", top: 20));
            TestDevice.Show(TestDevice.Frame("PKG-OUT", top: 380));
            Assert.Contains("fragment ScanningFragment", TestDevice.Run("screen"));

            // The first tap turns the torch on and shows the on icon, and the second tap reverses
            // both.
            Assert.Contains("ScanningFlashButton ImageButton image=\"ic_flash_on\"", TestDevice.Run("tap ScanningFlashButton", "screen"));
            Assert.True(DeviceCamera.Torch);
            Assert.Contains("ScanningFlashButton ImageButton image=\"ic_flash_off\"", TestDevice.Run("tap ScanningFlashButton", "screen"));
            Assert.False(DeviceCamera.Torch);

            TestDevice.Show(TestDevice.Frame("PKG-IN"));
            var screen = TestDevice.Run("screen");
            Assert.Contains("fragment ConfirmationFragment", screen);
            // The confirmation page shows the scanned barcode together with the signed-in user's
            // name. After it loads, the progress bar is gone.
            Assert.Contains("Barcode PKG-IN</h1><p>Signed in as Ann Lee", screen);
            Assert.Contains("ConfirmationProgressBar ProgressBar gone", screen);
        }

        [Fact]
        public void ConfirmationPageReloadsWhenRestoredAndBackReturnsToScanning()
        {
            Scan("PKG-2");
            // After the activity is recreated, the confirmation page is reloaded for the same
            // barcode.
            Device.Recreate();
            var screen = TestDevice.Run("screen");
            Assert.Contains("fragment ConfirmationFragment", screen);
            Assert.Contains("Barcode PKG-2<", screen);

            Assert.Contains("fragment ScanningFragment", TestDevice.Run("tap BackButton", "screen"));

            TestDevice.StopServer();
            try
            {
                TestDevice.Show(TestDevice.Frame("PKG-5"));
                screen = TestDevice.Run("screen");
                // With the server down, the WebView shows its failure page, and the progress bar
                // is still hidden.
                Assert.Contains("ConfirmationPage WebView page=\"Webpage not available", screen);
                Assert.Contains("ConfirmationProgressBar ProgressBar gone", screen);
            }
            finally
            {
                TestDevice.StartServer();
            }
        }

        [Fact]
        public void PhotoIsUploadedForTheBarcodeOrShowsTheNetworkError()
        {
            Scan("PKG-3");
            var photo = Path.Combine(TestDevice.Folder, "photo.jpg");
            // Any small file will do here. The device's photo command hands this path to the app
            // as the taken photo.
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 7 });
            TestDevice.Run($"photo {photo}", "tap PhotoButton");
            var uploaded = Path.Combine(TestDevice.Uploads, "PKG-3");
            // Until polls every 50 ms for up to 200 tries, about 10 s, because the upload finishes
            // off the device's thread. The server files uploads under a folder named after the
            // barcode.
            TestDevice.Until(() => Directory.Exists(uploaded));
            Assert.Single(Directory.GetFiles(uploaded));

            TestDevice.StopServer();
            try
            {
                TestDevice.Run("tap PhotoButton");
                var toasts = new System.Collections.Generic.List<string>();
                // Toasts are gathered across polls until the first one arrives. The assertion then
                // requires that exactly one toast, the network message, was shown.
                TestDevice.Until(() =>
                {
                    toasts.AddRange(Device.TakeToasts());
                    return toasts.Count > 0;
                });
                Assert.Equal(new[] { AppResources.NetworkConnectionErrorMessage }, toasts);
            }
            finally
            {
                TestDevice.StartServer();
            }
        }

        [Fact]
        public void RemovedAccountIsLoggedOutWithoutBeingAsked()
        {
            Scan("PKG-4");
            // Rewrites the accounts file with only Bob, so Ann, who is signed in, is no longer a
            // known account. The accounts file is also passed as the photo.
            File.WriteAllText(TestDevice.Accounts, "bob@example.com hunter22 Bob Stone\n");
            try
            {
                TestDevice.Run($"photo {TestDevice.Accounts}", "tap PhotoButton");
                TestDevice.Await<LoginActivity>();
                // The app must end on a single LoginActivity with no confirmation dialog open.
                // Unlike a normal logout, nobody is asked.
                Assert.IsType<LoginActivity>(Assert.Single(Device.Activities));
                Assert.Null(Device.Dialog);
            }
            finally
            {
                TestDevice.WriteAccounts();
            }
        }
    }
}
