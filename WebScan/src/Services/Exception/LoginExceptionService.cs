/*
 * Maps login failures to messages. Bad credentials and Google sign-in failures each get their own
 * text, and a cancelled Google sign-in is ignored. Everything else goes to the base handler.
 */
using System;
using RoutiGo.Mobile.Core.Services.Interfaces;
using WebScan.Exceptions;
using WebScan.Resources;
using WebScan.Services.Exception.Interfaces;

namespace WebScan.Services.Exception
{
    public class LoginExceptionService : ExceptionService, ILoginExceptionService
    {
        public LoginExceptionService(ILoggingService loggingService = null)
        : base(loggingService)
        {

        }

        public override void Handle(System.Exception exception)
        {
            switch (exception)
            {
                case InvalidCredentialsException _:
                    SendErrorMessage(AppResources.InvalidCredentialsErrorMessage);

                    break;
                case GoogleAuthException _:
                        SendErrorMessage(AppResources.GoogleLoginFailedErrorMessage);

                    break;
                // A cancelled Google sign-in is dropped silently: no message and no log entry.
                case GoogleAuthCancelledException _:

                    break;
                default:
                    base.Handle(exception);

                    break;
            }
        }
    }
}
