/*
 * Drives the login screen: a username/password login, a Google login and a forgotten-password
 * navigation, each exposed as a ReactiveCommand. The constructor runs an injected or
 * Splat-resolved initializer on the task pool. On each emission it resolves any services passed as
 * null, builds the three real commands on the main thread, and wires their results and errors on
 * the task pool. Successful logins tag the user with the app center service and navigate to
 * MainViewModel. IsLoading mirrors whether any command is running and gates all three commands.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using Splat;
using WebScan.Factory.Interfaces;
using WebScan.Models;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels.Initializers.Interfaces;

namespace WebScan.ViewModels
{
    public partial class LoginViewModel : BaseViewModel, IPageViewModel
    {
        [Reactive] public partial bool IsLoading { get; set; }
        [Reactive] public partial string Username { get; set; }
        [Reactive] public partial string Password { get; set; }

        /// <summary>
        /// No-op placeholder so the property is never null before the constructor's pipeline
        /// replaces it with the real command; the same holds for the two commands below.
        /// </summary>
        [Reactive]
        public partial ReactiveCommand<Unit, Unit> LoginCommand { get; private set; } = ReactiveCommand.Create(() => { });

        [Reactive]
        public partial ReactiveCommand<Unit, User> GoogleLoginCommand { get; private set; } =
            ReactiveCommand.Create(() => new User());

        [Reactive]
        public partial ReactiveCommand<Unit, Unit> ForgotPasswordCommand { get; private set; } = ReactiveCommand.Create(() => { });

        /// <summary>
        /// Not assigned in this class, but the success and exception subscriptions below call both,
        /// so they must be set before any command produces a value or an error.
        /// </summary>
        [Reactive] public partial ILoggingService LoggingService { get; set; }
        [Reactive] public partial IExceptionService ExceptionService { get; set; }

        public LoginViewModel(INavigationService navigationService,
            IAuthService authService = null,
            ILoginViewModelInitializer loginViewModelInitializer = null,
            IAppCenterService appCenterService = null,
            IViewModelsFactory viewModelsFactory = null)
        {
            (loginViewModelInitializer ?? Locator.Current.GetService<ILoginViewModelInitializer>())
                .InitAsync(this, RxApp.TaskpoolScheduler)
                .Do(_ =>
                {
                    // The ??= keeps any service passed to the constructor and falls back to the
                    // Splat locator only for those left null, and only once initialization has
                    // emitted.
                    authService ??= Locator.Current.GetService<IAuthService>();
                    appCenterService ??= Locator.Current.GetService<IAppCenterService>();
                    viewModelsFactory ??= Locator.Current.GetService<IViewModelsFactory>();
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(_ =>
                {
                    // Enabled only when both fields hold non-whitespace text and nothing is
                    // loading; for example, Username "a" with Password " " gives false.
                    LoginCommand = ReactiveCommand.CreateFromObservable(() => authService.Login(Username, Password),
                        this
                            .WhenAnyValue(x => x.Username, x => x.Password, x => x.IsLoading,
                                (username, password, isLoading) => !string.IsNullOrWhiteSpace(username) &&
                                                                   !string.IsNullOrWhiteSpace(password) && !isLoading)
                            .ObserveOn(RxApp.MainThreadScheduler));

                    // Passes the currently typed Username into the reset view model and maps the
                    // navigation result to Unit to match the command's type.
                    ForgotPasswordCommand = ReactiveCommand.CreateFromObservable(() =>
                        navigationService.Navigate<PasswordResetViewModel>(viewModelsFactory
                            .CreatePasswordResetViewModel(Username, navigationService))
                            .Select(_ => Unit.Default),
                        this
                            .WhenAnyValue(x => x.IsLoading)
                            .Select(isLoading => !isLoading)
                            .ObserveOn(RxApp.MainThreadScheduler));

                    GoogleLoginCommand = ReactiveCommand.CreateFromObservable(() => authService.GoogleLogin(),
                        this
                            .WhenAnyValue(x => x.IsLoading)
                            .Select(isLoading => !isLoading)
                            .ObserveOn(RxApp.MainThreadScheduler));
                })
                .ObserveOn(RxApp.TaskpoolScheduler)
                .Do(_ =>
                {
                    // IsLoading is true while any of the three commands runs, and since every
                    // canExecute reads IsLoading, starting one command disables the other two
                    // until it finishes.
                    LoginCommand
                        .IsExecuting
                        .CombineLatest(ForgotPasswordCommand.IsExecuting, GoogleLoginCommand.IsExecuting,
                            (loginExecuting, forgotPasswordExecuting, googleLoginExecuting)
                                => loginExecuting || forgotPasswordExecuting || googleLoginExecuting)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Do(anyCommandExecuting => IsLoading = anyCommandExecuting)
                        .Subscribe();

                    // Login failures arrive on ThrownExceptions rather than ending the command;
                    // handling them here keeps ReactiveUI from sending them to its default
                    // exception handler.
                    LoginCommand
                        .ThrownExceptions
                        .Do(e => ExceptionService.Handle(e))
                        .Subscribe(e => LoggingService.Information("Failed to login"));

                    // Each successful login tags the user with the typed Username, then navigates
                    // to MainViewModel on the task pool.
                    LoginCommand
                        .Do(e => appCenterService.SetUserId(Username))
                        .ObserveOn(RxApp.TaskpoolScheduler)
                        .SelectMany(e => navigationService.Navigate<MainViewModel>())
                        .Subscribe(e => LoggingService.Information("Logged in"));

                    GoogleLoginCommand
                        .ThrownExceptions
                        .Do(e => ExceptionService.Handle(e))
                        .Subscribe(e => LoggingService.Error(e, "Failed login with Google"));

                    // A Google sign-in has no typed username, so the user is tagged with the
                    // returned User.
                    GoogleLoginCommand
                        .Do(user => appCenterService.SetUserId(user.Name))
                        .ObserveOn(RxApp.TaskpoolScheduler)
                        .SelectMany(e => navigationService.Navigate<MainViewModel>())
                        .Subscribe(e => LoggingService.Information("Logged in with Google"));

                    // Navigation failures for the reset page are handled the same way as login
                    // failures.
                    ForgotPasswordCommand
                        .ThrownExceptions
                        .Do(e => ExceptionService.Handle(e))
                        .Subscribe(e => LoggingService.Error(e, "Failed navigation to reset password"));

                    ForgotPasswordCommand
                        .Subscribe(e => LoggingService.Information("Navigated to reset password"));
                })
                .Subscribe();
        }
    }
}
