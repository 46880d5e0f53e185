/*
 * Construction starts the logout-page initializer on the task pool and wraps the logout service's
 * confirming command in this page's LogoutCommand. On each activation the model subscribes to the
 * scan service's barcodes on the main thread and navigates to a new ConfirmationViewModel for
 * every barcode; deactivation disposes that subscription. SelectMany lets barcodes that arrive in
 * quick succession each trigger a navigation.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Scan.Services.Interfaces;
using Splat;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels.Initializers.Interfaces;
using WebScan.ViewModels.Interfaces;

namespace WebScan.ViewModels
{
    /// <summary>
    /// Scanning page: while it is active, each recognised barcode opens its confirmation page.
    /// </summary>
    public partial class ScanningViewModel : BaseViewModel, ILogoutPageViewModel
    {
        [Reactive] public partial ILogoutService LogoutService { get; set; }
        [Reactive] public partial ILoggingService LoggingService { get; set; }
        [Reactive] public partial IExceptionService ExceptionService { get; set; }

        public ReactiveCommand<Unit, Unit> LogoutCommand { get; }

        public ScanningViewModel(INavigationService navigationService,
                                 ILogoutPageViewModelInitializer logoutPageViewModelInitializer = null)
        {
            (logoutPageViewModelInitializer ?? Locator.Current.GetService<ILogoutPageViewModelInitializer>())
                .InitAsync(this, navigationService, RxApp.TaskpoolScheduler);

            // LogoutService is read when the command runs rather than at construction, so the
            // service the initializer sets is the one used.
            LogoutCommand = ReactiveCommand.CreateFromObservable(() => LogoutService.LogoutCommand.Execute());
            // Errors from the inner command's execution come through Execute and reach this page's
            // exception service.
            LogoutCommand.ThrownExceptions.Subscribe(e => ExceptionService.Handle(e));

            // The scan service is registered by the scanning view, so it is looked up on activation.
            this.WhenActivated(disposables =>
                Locator.Current.GetService<IScanService>()
                       .Barcodes
                       .ObserveOn(RxApp.MainThreadScheduler)
                       .SelectMany(barcode => navigationService.Navigate(new ConfirmationViewModel(barcode, navigationService)))
                       .Subscribe()
                       .DisposeWith(disposables));
        }
    }
}
