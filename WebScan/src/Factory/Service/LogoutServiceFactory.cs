/*
 * Returns a new LogoutService per call; passing no auth service makes it resolve IAuthService from
 * the locator.
 */
using WebScan.Factory.Service.Interfaces;
using WebScan.Services.Auth;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Interfaces;

namespace WebScan.Factory.Service
{
    public class LogoutServiceFactory : ILogoutServiceFactory
    {
        public ILogoutService Create(INavigationService navigationService) => new LogoutService(navigationService);
    }
}
