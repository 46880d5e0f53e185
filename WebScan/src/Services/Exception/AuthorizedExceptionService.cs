/*
 * Extends the base exception handling for authenticated pages. A Refit 401 forces a logout once a
 * logout service has been supplied through Init; before that it only shows an unauthorized
 * message. A 403 shows a forbidden message. Every other exception, including other status codes,
 * falls through to ExceptionService.Handle.
 */
using System;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using Refit;
using RoutiGo.Mobile.Core.Services.Interfaces;
using WebScan.Resources;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Exception.Interfaces;

namespace WebScan.Services.Exception
{
    public class AuthorizedExceptionService : ExceptionService, IAuthorizedExceptionService
    {
        /// <summary>
        /// Not readonly because Init sets it after construction. It stays null until Init is
        /// called.
        /// </summary>
        private ILogoutService _logoutService;

        public AuthorizedExceptionService(ILoggingService loggingService = null)
        : base(loggingService)
        {
        }

        /// <summary>
        /// The logout page initializer calls this with the logout service it has just created,
        /// before handing either service to the view model.
        /// </summary>
        public void Init(ILogoutService logoutService)
        {
            _logoutService = logoutService;
        }

        public override void Handle(System.Exception exception)
        {
            switch (exception)
            {
                case ApiException apiException:
                    switch (apiException.StatusCode)
                    {
                        case HttpStatusCode.Unauthorized:
                            if (_logoutService != null)
                            {
                                // Executing the command and subscribing starts the forced logout.
                                // The command's result and errors are not observed here.
                                _logoutService.ForceLogoutCommand.Execute()
                                              .Subscribe();
                            }
                            else
                            {
                                SendErrorMessage(AppResources.UnauthorizedAccessErrorMessage);
                            }

                            break;
                        case HttpStatusCode.Forbidden:
                            SendErrorMessage(AppResources.ForbiddenErrorMessage);

                            break;
                        default:
                            base.Handle(exception);

                            break;
                    }

                    break;
                default:
                    base.Handle(exception);

                    break;
            }
        }
    }
}
