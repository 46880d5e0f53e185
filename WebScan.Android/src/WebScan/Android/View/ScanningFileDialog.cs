/*
 * The dialog inflates its layout, wires its buttons, then builds the camera preview and
 * image-analysis use cases and subscribes the scanning pipeline. The preview view, preview and
 * analysis fields are shared by the lens, flash and orientation handlers. Those handlers
 * re-resolve the camera service each time. A processed result or error goes to the loader and
 * closes the dialog. OnStop detaches the orientation handler, disposes every subscription and
 * unlocks orientation.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Camera.Core;
using AndroidX.Camera.View;
using Splat;
using ReactiveUI;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Google.Android.Material.Button;
using RoutiGo.Mobile.Camera.Interfaces;
using RoutiGo.Mobile.Scan.Contracts.Events;
using RoutiGo.Mobile.Scan.Contracts.Requests;
using RoutiGo.Mobile.Scan.Domain.Interfaces;
using RoutiGo.Mobile.Scan.Interfaces;
using Size = Android.Util.Size;
using IWindowManagerService = RoutiGo.Mobile.Camera.Interfaces.IWindowManagerService;

namespace WebScan.Android.View;

/// <summary>
/// Camera dialog that feeds stabilized frames to the scanning service, reports the outcome through
/// the loader and locks screen orientation while open; closing it, whichever way, unlocks the
/// orientation and ends its subscriptions.
/// </summary>
public class ScanningFileDialog(
    Context? context, 
    IScanningService scanningService, 
    IFileProcessingService fileProcessingService,
    IWindowManagerService windowManagerService,
    IWebScanLoader webScanLoader) : AlertDialog(context!)
{
    /// <summary>
    /// Inflated in OnCreate with no parent. Every FindViewById in InitViews searches it.
    /// </summary>
    private ViewGroup? _contentView;

    private ImageView? _flashIv;
    private ViewGroup? _mlView;

    /// <summary>
    /// The analysis use case is the source of stabilized frames. It is also the handle that the
    /// lens, flash and surface-provider calls read the camera control from.
    /// </summary>
    private ImageAnalysis? _mlWrapper;
    private IPreview? _preview;
    private PreviewView? _previewView;
    private RelativeLayout? _rotationAnimationLocker;
    /// <summary>
    /// This is a margin in pixels. The rotation overlay is shown when the preview is not at least
    /// this much longer along the axis that the rotation expects.
    /// </summary>
    private const int MinRotationAnimationViewSize = 100;
    /// <summary>
    /// Holds the scanning pipeline, the camera initialization and the picked-file subscriptions
    /// until OnStop disposes them.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new();

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        // Touches outside the dialog do not close it. Only back, the cancel button or a pipeline
        // outcome closes it.
        SetCanceledOnTouchOutside(false);
        base.OnCreate(savedInstanceState);

        _contentView = (ViewGroup) LayoutInflater.From(Context)!.Inflate(Resource.Layout.dialog_scanning_file, null)!;
        SetContentView(_contentView);
        // Must run before camera setup, which reads the preview view's display rotation and size.
        InitViews();

        CameraInitAndSubscription();

        try
        {
            // If locking fails, the dialog still opens unlocked.
            LockOrientation();
        }
        catch (Exception)
        {
            // ignore
        }
    }

    public override void OnBackPressed()
    {
        // Unlocking happens here and again in OnStop. Both calls ignore failures, so a repeated
        // unlock does no harm.
        Dismiss();

        try
        {
            windowManagerService.UnLockOrientation();
        }
        catch (Exception)
        {
            // ignore
        }

        base.OnBackPressed();
    }

    protected override void OnStop()
    {
        // Detached first so no rotation callback touches the views after the subscriptions end.
        windowManagerService.OrientationChanged -= WindowManagerOnOrientationChanged;
        _subscriptions.Dispose();
        try
        {
            windowManagerService.UnLockOrientation();
        }
        catch (Exception)
        {
            // ignore
        }

        base.OnStop();
    }

    private void InitViews()
    {
        _previewView = _contentView!.FindViewById<PreviewView>(Resource.Id.viewFinder);
        _flashIv = _contentView.FindViewById<ImageView>(Resource.Id.ivFlash);
        _flashIv!.Click += FlashAreaOnClick;
        var switchIv = _contentView.FindViewById<ImageView>(Resource.Id.ivSwitch);
        switchIv!.Click += SwitchAreaOnClick;
        var backBt = _contentView.FindViewById<MaterialButton>(Resource.Id.btCancel);
        backBt!.Click += (_, _) => Dismiss();
        _rotationAnimationLocker = _contentView.FindViewById<RelativeLayout>(Resource.Id.rotationAnimationLocker);
        // DetectFilter reads this group's visibility. Frames pass only while it is shown.
        _mlView = _contentView?.FindViewById<ViewGroup>(Resource.Id.mlGroup);
    }

    private void CameraInitAndSubscription()
    {
        var cameraService = Locator.Current.GetService<ICameraService>()!;
        _preview = new PreviewBuilder().SetTargetAspectRatio(cameraService.AspectRatio)
            .SetTargetRotation((int) _previewView!.Display!.Rotation).Build();
        // Hooked before the analysis use case exists. An early callback fails inside the handler's
        // try block and is ignored.
        windowManagerService.OrientationChanged += WindowManagerOnOrientationChanged;
        _mlWrapper = new ImageAnalysis.Builder()
            .SetTargetAspectRatio(cameraService.AspectRatio)
            .SetTargetRotation((int) _previewView.Display!.Rotation)
            .SetTargetResolution(new Size(DisplayAppSize.Width, DisplayAppSize.Height))
            .SetBackpressureStrategy(ImageAnalysis.StrategyKeepOnlyLatest)
            .SetOutputImageFormat(ImageAnalysis.OutputImageRgba8888)
            .Build();
        CheckFlashState();

        // Each stabilized-frame event is flattened into the analysis snapshot. The snapshot is
        // filtered and turned into a scanning request. The processing result is then mapped to a
        // file selection. The first success calls ShowSuccess and the first error calls ShowError,
        // and either one dismisses the dialog. An error also ends this Rx subscription.
        Observable.FromEventPattern<FileCapturedEventArgs>(eh => _mlWrapper.ImageStabilized += eh,
                eh => _mlWrapper.ImageStabilized -= eh)
            .SelectMany(_ => _mlWrapper.SuperpositionSnapshot)
            .Where(DetectFilter)
            .Select(response => new ScanningFileRequest
            {
                FilePath = response.FilePath,
                FileData = response.FileData,
                Category = response.Category,
                Type = response.Type!
            })
            .SelectMany(request => scanningService.Process(request)).SelectMany(result =>
            {
                // An invalid result becomes an error, so it reaches the ShowError branch instead
                // of selecting a file.
                if (result.IsValid)
                    return fileProcessingService.SelectFile(result.Mappings!);
                return Observable.Throw<ScanningFileResult?>(null!);
            }).Subscribe(
                result =>
                {
                    webScanLoader.ShowSuccess(result!);
                    Dismiss();
                },
                _ =>
                {
                    webScanLoader.ShowError();
                    Dismiss();
                }).DisposeWith(_subscriptions);

        // Starts with the front lens. The surface provider is attached only once the analysis use
        // case has a camera control, and the preview stays blank until then.
        cameraService
            .InitializeAsync(this, _preview!, _previewView.Width, _previewView.Height, CameraSelector.LensFacingFront,
                _mlWrapper).Subscribe(_ =>
            {
                if (_mlWrapper.CameraControl == null)
                {
                    return;
                }
                _preview?.SetSurfaceProvider(_previewView.CreateSurfaceProvider(_mlWrapper.CameraControl?.CameraInfo));
            }).DisposeWith(_subscriptions);
        
        // A file picked through the processing service is reported as a success too, but this path
        // does not dismiss the dialog.
        fileProcessingService.PickedFile.Subscribe(scanningFileResult => webScanLoader.ShowSuccess(scanningFileResult))
            .DisposeWith(_subscriptions);
    }

    private void SwitchAreaOnClick(object? sender, EventArgs e)
    {
        var cameraService = Locator.Current.GetService<ICameraService>()!;

        // The surface is reattached only when ChangeLens returns a lens and the current lens is
        // front or back.
        var lens = cameraService.ChangeLens(this, _preview!, _previewView!.Width, _previewView.Height,
            _mlWrapper!);
        if (lens != null &&
            cameraService.GetCurrentLens() is CameraSelector.LensFacingFront or CameraSelector.LensFacingBack)
            _preview!.SetSurfaceProvider(_previewView.CreateSurfaceProvider(_mlWrapper!.CameraControl?.CameraInfo));
        // The new lens may lack a flash, so the icon is re-evaluated.
        CheckFlashState();
    }

    private void FlashAreaOnClick(object? sender, EventArgs e)
    {
        var cameraService = Locator.Current.GetService<ICameraService>()!;
        cameraService.OnOff();
        CheckFlashState();
    }

    private void WindowManagerOnOrientationChanged(object? sender, int rotation)
    {
        // A rotation of -1 changes nothing, not even the overlay.
        if (rotation == -1)
            return;

        try
        {
            _rotationAnimationLocker?.BringToFront();
            _rotationAnimationLocker!.Visibility = ViewStates.Gone;

            var surfaceHeight = _previewView!.Height;
            var surfaceWidth = _previewView.Width;

            // Suppose the rotation is 0 and the preview is 1080×1920. The difference is 840, which
            // is at least 100, so the overlay stays gone. At 1080×1150 the difference is 70, which
            // is below 100, so the overlay is shown. At 90 or 270 the width must exceed the height
            // by the margin instead.
            if ((rotation == 0 || rotation == 180) && surfaceHeight - surfaceWidth < MinRotationAnimationViewSize ||
                (rotation == 90 || rotation == 270) && surfaceWidth - surfaceHeight < MinRotationAnimationViewSize)
            {
                _rotationAnimationLocker.Visibility = ViewStates.Visible;
            }

            // Both use cases take the display's current rotation, not the rotation value passed
            // in.
            _preview!.TargetRotation = (int)_previewView.Display!.Rotation;
            _mlWrapper!.TargetRotation = (int)_previewView.Display!.Rotation;
        }
        catch (Exception)
        {
            // ignore
        }
    }
    
    private void CheckFlashState()
    {
        var cameraService = Locator.Current.GetService<ICameraService>()!;

        // Without a flash, the icon is hidden and the flash mode is not read.
        if (!cameraService.HasFlash(_mlWrapper))
        {
            _flashIv!.Visibility = ViewStates.Gone;
            return;
        }

        _flashIv!.Visibility = ViewStates.Visible;
        _flashIv!.SetImageResource(cameraService.GetFlashMode(_mlWrapper)
            ? Resource.Drawable.ic_flash
            : Resource.Drawable.ic_flash_off);
    }

    private void LockOrientation()
    {
        // Locks to whatever rotation the display has when the dialog opens. Any other value leaves
        // orientation unlocked.
        switch (Context.Display!.Rotation)
        {
            case SurfaceOrientation.Rotation0:
                windowManagerService.LockOrientation(SurfaceOrientation.Rotation0);
                break;
            case SurfaceOrientation.Rotation90:
                windowManagerService.LockOrientation(SurfaceOrientation.Rotation90);
                break;
            case SurfaceOrientation.Rotation180:
                windowManagerService.LockOrientation(SurfaceOrientation.Rotation180);
                break;
            case SurfaceOrientation.Rotation270:
                windowManagerService.LockOrientation(SurfaceOrientation.Rotation270);
                break;
        }
    }

    private bool DetectFilter(FileCapturedEventArgs response)
    {
        // Frames are dropped while the group is not on screen.
        if (!_mlView!.IsShown)
            return false;

        // All four fields must be present. Type is later passed into the request with the
        // null-forgiving operator.
        var wasSuccessful = response.FilePath != null && response.FileData != null && response.Category != null &&
                            response.Type != null;
        if (!wasSuccessful)
            return false;

        var stream = new MemoryStream();
        response.FileData!.Original!.CopyTo(stream);
        return true;
    }
}
