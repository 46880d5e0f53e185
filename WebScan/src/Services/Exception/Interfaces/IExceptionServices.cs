/*
 * Page-specific exception service kinds; only the authorized kind adds a member, Init, which hands
 * it a logout service.
 */
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using WebScan.Services.Auth.Interfaces;

namespace WebScan.Services.Exception.Interfaces
{
    public interface IAuthorizedExceptionService : IExceptionService
    {
        void Init(ILogoutService logoutService);
    }

    public interface ILoginExceptionService : IExceptionService
    {
    }

    public interface IPasswordResetExceptionService : IExceptionService
    {
    }
}
