/*
 * Camera fragment for the scanning screen. It plugs a ZXing scan service into the camera frames,
 * keeps that service's recognition area aligned with the on-screen capture frame, toggles the
 * torch, and wires up the logout button and its confirmation dialog. OnCreate creates the scan
 * service and registers it with Splat. OnViewCreated binds the views, and once the page
 * initializer emits it subscribes the layout and flash streams. Subscriptions made during view
 * creation go into _creationDisposables, which is disposed in OnDestroyView. Window insets move
 * the frame decoration and the flash button below the status bar.
 */
using System;
using System.Drawing;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using WebScan.Android.Services.Interfaces;
using WebScan.Models.Interfaces;
using WebScan.Resources;
using WebScan.Services.Auth.Interfaces;
using Plugin.CurrentActivity;
using ReactiveUI;
using ReactiveUI.AndroidX;
using RoutiGo.Mobile.Camera.Platforms.Android.Models.Views;
using RoutiGo.Mobile.Camera.Platforms.Android.Views;
using RoutiGo.Mobile.Core.Initializers.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Core.Views.Interfaces;
using RoutiGo.Mobile.Scan.Platforms.Android;
using RoutiGo.Mobile.Scan.Services.Interfaces;
using Splat;
using WebScan.Services.Auth;

namespace WebScan.Android.View
{
    using View = global::Android.Views.View;

    /// <summary>
    /// The fragment is its own window-insets listener and attaches itself to its root view in
    /// OnViewCreated.
    /// </summary>
    public class ScanningFragment : BaseCameraFragment<ViewModels.ScanningViewModel>,
        IPageView<ViewModels.ScanningViewModel>, IActivatableView, ILoggingView,
        View.IOnApplyWindowInsetsListener
    {
        /// <summary>
        /// Resolved from Splat when the fragment is constructed, so an IAlertService must already
        /// be registered by then.
        /// </summary>
        private readonly IAlertService _alertService = Locator.Current.GetService<IAlertService>();

        /// <summary>
        /// The [WireUpResource] properties are filled by WireUpControls in OnViewCreated, matched
        /// by property name, and stay null until then.
        /// </summary>
        [WireUpResource]
        private AutoFitTextureView CameraView { get; set; }
        [WireUpResource]
        private Button LogoutButton { get; set;}
        [WireUpResource]
        private ImageButton ScanningFlashButton { get; set; }
        [WireUpResource]
        private View CaptureFrame { get; set; }
        [WireUpResource]
        private View CaptureFrameDecoration { get; set; }
        [WireUpResource]
        private TextView ScanningInstructions { get; set; }
        
        public ILoggingService LoggingService { get; set; }

        private ZXingScanService _cameraScanService;
        /// <summary>
        /// Extra top margin in pixels for the flash button, applied only on the API 30+ insets
        /// path.
        /// </summary>
        private float _flashButtonTopMargin;
        /// <summary>
        /// Recreated on every OnViewCreated and disposed in OnDestroyView, so no view-bound
        /// subscription outlives its view.
        /// </summary>
        private CompositeDisposable _creationDisposables;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _flashButtonTopMargin = Resources.GetDimension(Resource.Dimension.abc_edit_text_inset_bottom_material);
            // Registered as a constant so that later IScanService lookups get this instance, and a
            // new fragment instance registers its own.
            _cameraScanService = new ZXingScanService(AndroidCameraService.Frames);
            Locator.CurrentMutable
                .RegisterConstant<IScanService>(_cameraScanService);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            return inflater.Inflate(Resource.Layout.fragment_scanning, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            this.WireUpControls(view, ReactiveUI.ControlFetcherMixin.ResolveStrategy.ExplicitOptIn);
            view.SetOnApplyWindowInsetsListener(this);

            // When state is restored, a new view model is built from the host activity, and the
            // cast throws if the host is not a MainActivity.
            if (savedInstanceState != null)
            {
                ViewModel = new ViewModels.ScanningViewModel((MainActivity)Activity);
            }

            LogoutButton.Text = AppResources.LogoutButtonText;
            ScanningInstructions.Text = AppResources.ScanningInstructions;

            _creationDisposables = new CompositeDisposable();

            // The layout and flash subscriptions are created only after the page initializer
            // emits, and the initializer itself runs on the task pool.
            Locator.Current.GetService<IPageViewInitializer>()
                .InitAsync(this, RxApp.TaskpoolScheduler)
                .Do(unit =>
                {
                    // A layout change in either view recomputes the normalized capture rectangle
                    // that is handed to the scan service.
                    Observable.Merge(CaptureFrame.Events().LayoutChange,
                            CameraView.Events().LayoutChange)
                        .Select(_ =>
                        {
                            var width = CameraView.Width;
                            var height = CameraView.Height;
                            var frameWidth = CaptureFrame.Width;
                            var frameHeight = CaptureFrame.Height;
                            var frameX = CaptureFrame.GetX();
                            var frameY = CaptureFrame.GetY();

                            // Position and size are taken as fractions of the camera view. For
                            // example, a camera view of 1080x1920 with an 800x800 frame at (140,
                            // 560) gives roughly (0.130, 0.292, 0.741, 0.417). GetX and GetY are
                            // in the parent's coordinates, and a zero camera size yields infinite
                            // or NaN values.
                            return new RectangleF(
                                frameX / width,
                                frameY / height,
                                frameWidth / (float)width,
                                frameHeight / (float)height
                            );
                        })
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(frame => _cameraScanService.RecognitionFrame = frame)
                        .DisposeWith(_creationDisposables);

                    // Each click toggles the torch off the UI thread. Clicks made while no camera
                    // service exists are ignored, and the button icon is updated on the main
                    // thread to match the new state.
                    ScanningFlashButton.Events().Click
                        .ObserveOn(RxApp.TaskpoolScheduler)
                        .Select(_ => AndroidCameraService)
                        .Where(androidCameraService => androidCameraService != null)
                        .Select(cameraService =>
                        {
                            // Any mode other than Torch, not only Off, switches to Torch.
                            var flash = cameraService.PreviewFlashMode == global::Android.Hardware.Camera2.FlashMode.Torch
                                ? global::Android.Hardware.Camera2.FlashMode.Off
                                : global::Android.Hardware.Camera2.FlashMode.Torch;

                            cameraService.PreviewFlashMode = flash;
                            return flash == global::Android.Hardware.Camera2.FlashMode.Torch ? 
                                Resource.Drawable.ic_flash_on : Resource.Drawable.ic_flash_off;
                        })
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(flashImage =>
                        {
                            ScanningFlashButton.SetImageDrawable(
                                Resources.GetDrawable(flashImage, Context.Theme));
                        })
                        .DisposeWith(_creationDisposables);
                })
                .Subscribe()
                .DisposeWith(_creationDisposables);

            
            this.WhenActivated(disposables =>
            {
                // Each non-null logout confirmation interaction gets a dialog handler on this
                // fragment's Context. Its registration joins the activation disposables, so the
                // handler is removed when the view deactivates.
                this.WhenAnyValue(x => x.ViewModel.LogoutService.LogoutConfirmation)
                    .ObserveOn(RxApp.TaskpoolScheduler)
                    .Where(x => x != null)
                    .Select(x => _alertService.RegisterAlert(x, this.Context))
                    .Do(disposables.Add)
                    .Subscribe()
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, x => x.LogoutCommand, x => x.LogoutButton)
                    .DisposeWith(disposables);
            })
                .DisposeWith(_creationDisposables);
        }

        /// <summary>
        /// Disposing also ends the WhenActivated registration, because that registration was added
        /// to _creationDisposables.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _creationDisposables?.Dispose();
        }

        protected override AutoFitTextureView GetCameraView()
        {
            return CameraView;
        }
        
        /// <summary>
        /// A fixed 640x480 preview size is shared by all instances.
        /// </summary>
        private static readonly SmartSize DefaultPreviewSize = new SmartSize(640, 480);

        protected override SmartSize PreviewSize => DefaultPreviewSize;

        /// <summary>
        /// On API 30 and later, the system-bar top inset is read through the Insets API, the flash
        /// button gets its extra margin on top of it, and Consumed is returned so children see no
        /// insets. On older versions the deprecated top inset is used with no extra margin. Null
        /// insets count as 0.
        /// </summary>
        public WindowInsets OnApplyWindowInsets(View v, WindowInsets insets)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                var statusBarInsets = insets?.GetInsets(WindowInsets.Type.SystemBars())?.Top ?? 0;
                ((ViewGroup.MarginLayoutParams)CaptureFrameDecoration.LayoutParameters).TopMargin = statusBarInsets;
                ((ViewGroup.MarginLayoutParams)ScanningFlashButton.LayoutParameters).TopMargin =
                    statusBarInsets + (int)_flashButtonTopMargin;

                return WindowInsets.Consumed;
            }
            
            var statusBarSize = insets?.SystemWindowInsetTop ?? 0;
            ((ViewGroup.MarginLayoutParams)CaptureFrameDecoration.LayoutParameters).TopMargin = statusBarSize;
            ((ViewGroup.MarginLayoutParams)ScanningFlashButton.LayoutParameters).TopMargin = statusBarSize;
            // Returns the insets with the system window part consumed, or null when insets is
            // null.
            return insets?.ConsumeSystemWindowInsets();
        }
    }
}
