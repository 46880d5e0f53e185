// Example caller of ScanningFileDialog: opens it on the shown activity, with a loader that prints the outcome.
using System;
using Android.App;
using RoutiGo.Mobile.Camera.Interfaces;
using RoutiGo.Mobile.Scan.Interfaces;
using WebScan.Android.View;

namespace WebScan.Stubs.Host
{
    public class ScanningFileExample : IWebScanLoader
    {
        public void ShowSuccess(ScanningFileResult result) => Console.WriteLine($"loader: success {result.Barcode} {result.FilePath}");

        public void ShowError() => Console.WriteLine("loader: error");

        public static void Open() => Device.Run(() =>
            new ScanningFileDialog(Device.Current, new BarcodeScanningService(), new FileProcessingService(),
                                   new WindowManagerService(), new ScanningFileExample()).Show());
    }
}
