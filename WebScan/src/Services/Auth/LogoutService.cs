/*
 * A local Logout chains the auth service's logout with navigation to the login page, passing no
 * model so that the LoginViewModel type argument alone picks the page. ForceLogoutCommand runs it
 * directly; LogoutCommand first asks through LogoutConfirmation, which needs a registered handler
 * to answer.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Splat;
using WebScan.Models;
using WebScan.Models.Interfaces;
using WebScan.Resources;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels;

namespace WebScan.Services.Auth
{
    /// <summary>
    /// Signs the user out and returns to the login page, after a confirmation or, when forced,
    /// without one.
    /// </summary>
    public class LogoutService : ILogoutService
    {
        public LogoutService(INavigationService navigationService, IAuthService authService = null)
        {
            // The auth service is fixed at construction, taken from the argument or else from the
            // locator.
            authService ??= Locator.Current.GetService<IAuthService>();

            IObservable<Unit> Logout() => authService.Logout()
                                                     .SelectMany(_ => navigationService.Navigate<LoginViewModel>());

            ForceLogoutCommand = ReactiveCommand.CreateFromObservable(Logout);
            // A false answer is filtered out and DefaultIfEmpty then emits one Unit, so declining
            // completes the command normally; a true answer runs Logout. With no handler
            // registered, Handle fails with ReactiveUI's UnhandledInteractionException.
            LogoutCommand = ReactiveCommand.CreateFromObservable(() =>
                LogoutConfirmation.Handle(new Alert
                                  {
                                      Title = AppResources.LogoutConfirmationTitle,
                                      Message = AppResources.LogoutConfirmationMessage,
                                      PositiveOption = AppResources.LogoutConfirmationYes,
                                      NegativeOption = AppResources.LogoutConfirmationNo
                                  })
                                  .Where(confirmed => confirmed)
                                  .SelectMany(_ => Logout())
                                  .DefaultIfEmpty(Unit.Default));
        }

        public ReactiveCommand<Unit, Unit> LogoutCommand { get; }

        public ReactiveCommand<Unit, Unit> ForceLogoutCommand { get; }

        public Interaction<IAlert, bool> LogoutConfirmation { get; } = new Interaction<IAlert, bool>();
    }
}
