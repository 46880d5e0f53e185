/*
 * Checks Android pieces on their own: the file-scanning dialog with a recording loader, the
 * clipboard service, and the gesture view's handling of touches and immersive mode. The dialog is
 * built on the device's thread and locks the screen to portrait while open. Accepting a document,
 * refusing one, or pressing back closes it and releases the orientation.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Views;
using RoutiGo.Mobile.Camera.Interfaces;
using RoutiGo.Mobile.Camera.Platforms.Android.Models;
using RoutiGo.Mobile.Scan.Interfaces;
using WebScan.Android.Services;
using WebScan.Android.View;

namespace WebScan.Tests
{
    [Collection("device")]
    public class SmallPartsTests
    {
        /// <summary>
        /// Records the barcode on success and the word error on failure, in call order, so a test
        /// can tell which outcome a dialog reported.
        /// </summary>
        private class RecordingLoader : IWebScanLoader
        {
            public readonly List<string> Outcomes = new List<string>();
            public void ShowSuccess(ScanningFileResult result) => Outcomes.Add(result.Barcode);
            public void ShowError() => Outcomes.Add("error");
        }

        private static RecordingLoader OpenScanningFileDialog()
        {
            var loader = new RecordingLoader();
            // The dialog is built and shown inside Device.Run so it is created on the device's
            // thread.
            Device.Run(() => new ScanningFileDialog(Device.Current, new BarcodeScanningService(), new FileProcessingService(),
                                                    new WindowManagerService(), loader).Show());
            Assert.IsType<ScanningFileDialog>(Device.Dialog);
            Assert.Equal(ScreenOrientation.Portrait, Device.Current.RequestedOrientation);
            return loader;
        }

        [Fact]
        public void ScanningFileDialogReportsAcceptedAndRefusedDocumentsAndCloses()
        {
            TestDevice.Start();
            var loader = OpenScanningFileDialog();
            // The flash icon starts hidden and becomes visible with the flash image only after
            // ivSwitch and then ivFlash are tapped.
            Assert.Contains("ivFlash ImageView gone", TestDevice.Run("screen"));
            Assert.Contains("ivFlash ImageView image=\"ic_flash\"", TestDevice.Run("tap ivSwitch", "tap ivFlash", "screen"));
            TestDevice.Show(TestDevice.Frame("DOC-1"));
            Assert.Equal(new[] { "DOC-1" }, loader.Outcomes);
            Assert.Null(Device.Dialog);
            Assert.Equal(ScreenOrientation.Unspecified, Device.Current.RequestedOrientation);

            var closed = loader;
            loader = OpenScanningFileDialog();
            // A frame of 640x480 zero bytes has no barcode, so the new dialog reports an error and
            // closes. The first dialog's loader must still hold only DOC-1.
            TestDevice.Show(new CameraFrame(new byte[640 * 480], 640, 480));
            Assert.Contains("error", loader.Outcomes);
            Assert.Null(Device.Dialog);
            Assert.Equal(new[] { "DOC-1" }, closed.Outcomes);

            OpenScanningFileDialog();
            // Back closes the dialog without a result and, like the other outcomes, restores the
            // unspecified orientation.
            TestDevice.Run("back");
            Assert.Null(Device.Dialog);
            Assert.Equal(ScreenOrientation.Unspecified, Device.Current.RequestedOrientation);
        }

        [Fact]
        public async System.Threading.Tasks.Task ClipboardServicePutsTheTextOnTheDevicesClipboard()
        {
            TestDevice.Start();
            await new ClipboardService().SetText("PKG-77");
            Assert.Equal("PKG-77", Device.Clipboard.PrimaryClip.Text);
        }

        [Fact]
        public void GestureViewPassesTouchesOnAndRestoresImmersiveMode()
        {
            TestDevice.LogIn();
            var decorView = Device.Current.Window.DecorView;
            // Clears immersive mode, then taps a button. The tap must both restore sticky
            // immersive mode and reach the logout button, which opens its dialog.
            decorView.SystemUiVisibility = StatusBarVisibility.Visible;
            TestDevice.Run("tap LogoutButton");
            Assert.True(decorView.SystemUiVisibility.HasFlag((StatusBarVisibility)SystemUiFlags.ImmersiveSticky));
            Assert.NotNull(Device.Dialog);
        }
    }
}
