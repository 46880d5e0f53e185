/*
 * The constructor records the barcode, starts the logout-page initializer on the task pool, and
 * then builds two commands: back, which pops the navigation stack, and photo, which takes a
 * picture and sends it with the barcode.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using RoutiGo.Mobile.Camera.Services.Interfaces;
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using Splat;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels.Initializers.Interfaces;
using WebScan.ViewModels.Interfaces;

namespace WebScan.ViewModels
{
    /// <summary>
    /// The server's page for a barcode, with a photo upload for it. A 401 from the server forces a
    /// logout through the exception service that the logout initializer sets.
    /// </summary>
    public partial class ConfirmationViewModel : BaseViewModel, ILogoutPageViewModel
    {
        /// <summary>
        /// The ReactiveUI source generator supplies these property bodies and raises change
        /// notifications; initializers set these properties after construction.
        /// </summary>
        [Reactive] public partial ILogoutService LogoutService { get; set; }
        [Reactive] public partial ILoggingService LoggingService { get; set; }
        [Reactive] public partial IExceptionService ExceptionService { get; set; }

        public string Barcode { get; }

        /// <summary>
        /// Built relative to App.ServerAddress, so a path in the base address is kept only if it
        /// ends in a slash. The barcode is escaped as one segment: "A B/1" becomes "A%20B%2F1".
        /// </summary>
        public string Url => new Uri(App.ServerAddress, $"phone/confirm/{Uri.EscapeDataString(Barcode)}").ToString();

        public ReactiveCommand<Unit, Unit> BackCommand { get; }

        public ReactiveCommand<Unit, Unit> PhotoCommand { get; }

        public ConfirmationViewModel(string barcode, INavigationService navigationService,
                                     IPhotoService photoService = null, IMediaService mediaService = null,
                                     ILogoutPageViewModelInitializer logoutPageViewModelInitializer = null)
        {
            Barcode = barcode;
            (logoutPageViewModelInitializer ?? Locator.Current.GetService<ILogoutPageViewModelInitializer>())
                .InitAsync(this, navigationService, RxApp.TaskpoolScheduler);

            BackCommand = ReactiveCommand.CreateFromObservable(navigationService.NavigateBack);
            // The media and photo services are resolved at each execution when none were injected;
            // every photo that TakePhoto emits is sent with the barcode.
            PhotoCommand = ReactiveCommand.CreateFromObservable(() =>
                (mediaService ?? Locator.Current.GetService<IMediaService>())
                    .TakePhoto()
                    .SelectMany(photo => (photoService ?? Locator.Current.GetService<IPhotoService>()).Send(photo, Barcode)));
            // Without a subscriber here, a failure would go to RxApp.DefaultExceptionHandler.
            // ExceptionService is read when each error arrives, so a service set later by the
            // initializer is the one used.
            PhotoCommand.ThrownExceptions.Subscribe(e => ExceptionService.Handle(e));
        }
    }
}
