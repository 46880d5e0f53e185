/*
 * Handles password-reset errors. An InvalidCredentialsException is shown with the invalid-username
 * message, and all other exceptions go to the base ExceptionService handling.
 */
using System;
using RoutiGo.Mobile.Core.Services.Interfaces;
using WebScan.Exceptions;
using WebScan.Resources;
using WebScan.Services.Exception.Interfaces;

namespace WebScan.Services.Exception
{
    public class PasswordResetExceptionService : ExceptionService, IPasswordResetExceptionService
    {
        public PasswordResetExceptionService(ILoggingService loggingService = null)
        : base(loggingService)
        {

        }

        public override void Handle(System.Exception exception)
        {
            switch (exception)
            {
                // This is the same exception type LoginExceptionService handles, but here it is
                // reported with the username message instead of the credentials message.
                case InvalidCredentialsException _:
                    SendErrorMessage(AppResources.InvalidUsernameErrorMessage);

                    break;
                default:
                    base.Handle(exception);

                    break;
            }
        }
    }
}
