/*
 * Each factory builds a new exception service of its kind around the logging service it is given,
 * so every call returns a separate instance. LoginViewModelInitializer uses the login factory to
 * give a page its specialised service.
 */
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using WebScan.Factory.Exceptions.Interfaces;
using WebScan.Services.Exception;
using WebScan.Services.Exception.Interfaces;

namespace WebScan.Factory.Exceptions
{
    public class ExceptionServiceFactory : IExceptionServiceFactory
    {
        public IExceptionService Create(ILoggingService loggingService) => new ExceptionService(loggingService);
    }

    public class AuthorizedExceptionServiceFactory : IAuthorizedExceptionServiceFactory
    {
        /// <summary>
        /// Create does not call Init; the caller must pass the logout service to the returned
        /// service itself.
        /// </summary>
        public IAuthorizedExceptionService Create(ILoggingService loggingService) =>
            new AuthorizedExceptionService(loggingService);
    }

    public class LoginExceptionServiceFactory : ILoginExceptionServiceFactory
    {
        public ILoginExceptionService Create(ILoggingService loggingService) => new LoginExceptionService(loggingService);
    }

    public class PasswordResetExceptionServiceFactory : IPasswordResetExceptionServiceFactory
    {
        public IPasswordResetExceptionService Create(ILoggingService loggingService) =>
            new PasswordResetExceptionService(loggingService);
    }
}
