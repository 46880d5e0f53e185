using RoutiGo.Mobile.Scan.Interfaces;

namespace WebScan.Android.View;

/// <summary>
/// Reports the outcome of a file scan to whoever opened the scanning dialog.
/// </summary>
public interface IWebScanLoader
{
    void ShowSuccess(ScanningFileResult result);

    void ShowError();
}
