/*
 * The constructor stores the username and starts the password-reset initializer on the task pool,
 * then builds one command that requests the reset for Username and, once the request succeeds,
 * raises ResetPasswordConfirmation with the confirmation alert. The command is enabled only while
 * Username has non-blank text.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using Splat;
using WebScan.Models;
using WebScan.Models.Interfaces;
using WebScan.Resources;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels.Initializers.Interfaces;

namespace WebScan.ViewModels
{
    /// <summary>
    /// Sends a password reset e-mail and confirms it; errors go to the exception service that the
    /// password-reset initializer sets.
    /// </summary>
    public partial class PasswordResetViewModel : BaseViewModel, IPageViewModel
    {
        [Reactive] public partial string Username { get; set; }
        [Reactive] public partial ILoggingService LoggingService { get; set; }
        [Reactive] public partial IExceptionService ExceptionService { get; set; }

        public ReactiveCommand<Unit, Unit> ResetPasswordCommand { get; }

        /// <summary>
        /// Needs a registered handler; otherwise Handle fails and the error reaches
        /// ExceptionService through the command. The answer the handler gives is ignored.
        /// </summary>
        public Interaction<IAlert, bool> ResetPasswordConfirmation { get; } = new Interaction<IAlert, bool>();

        public PasswordResetViewModel(string username, INavigationService navigationService,
                                      IFirebaseAuthService firebaseAuthService = null,
                                      IPasswordResetPageViewModelInitializer passwordResetPageViewModelInitializer = null)
        {
            // WhenAnyValue emits the current value first, so the command starts enabled or
            // disabled according to this username.
            Username = username;
            (passwordResetPageViewModelInitializer ?? Locator.Current.GetService<IPasswordResetPageViewModelInitializer>())
                .InitAsync(this, RxApp.TaskpoolScheduler);

            // The auth service is resolved at each execution when none was injected, and Username
            // is read at that point rather than at construction. For the condition, null, "" or "
            // " disables the command and "a" enables it; ObserveOn delivers those changes on the
            // main thread.
            ResetPasswordCommand = ReactiveCommand.CreateFromObservable(() =>
                    (firebaseAuthService ?? Locator.Current.GetService<IFirebaseAuthService>())
                        .ResetPassword(Username)
                        .SelectMany(_ => ResetPasswordConfirmation.Handle(new Alert
                        {
                            Title = AppResources.PasswordResetConfirmationTitle,
                            Message = AppResources.PasswordResetConfirmationMessage,
                            PositiveOption = AppResources.PasswordResetConfirmationOk
                        }))
                        .Select(_ => Unit.Default),
                this.WhenAnyValue(x => x.Username, username => !string.IsNullOrWhiteSpace(username))
                    .ObserveOn(RxApp.MainThreadScheduler));

            // Errors from the reset request or the alert go to the exception service held when
            // they occur.
            ResetPasswordCommand.ThrownExceptions.Subscribe(e => ExceptionService.Handle(e));
        }
    }
}
