/*
 * Builds a logout service bound to the navigation service that a page uses.
 */
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Interfaces;

namespace WebScan.Factory.Service.Interfaces
{
    public interface ILogoutServiceFactory
    {
        ILogoutService Create(INavigationService navigationService);
    }
}
