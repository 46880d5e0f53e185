/*
 * Factory contracts, one for each exception service kind, that turn a logging service into that
 * service; LoginViewModelInitializer resolves its factory from the locator when none is passed in.
 */
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using WebScan.Services.Exception.Interfaces;

namespace WebScan.Factory.Exceptions.Interfaces
{
    public interface IExceptionServiceFactory
    {
        IExceptionService Create(ILoggingService loggingService);
    }

    public interface IAuthorizedExceptionServiceFactory
    {
        IAuthorizedExceptionService Create(ILoggingService loggingService);
    }

    public interface ILoginExceptionServiceFactory
    {
        ILoginExceptionService Create(ILoggingService loggingService);
    }

    public interface IPasswordResetExceptionServiceFactory
    {
        IPasswordResetExceptionService Create(ILoggingService loggingService);
    }
}
