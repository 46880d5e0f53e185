/*
 * A page that can log out; the setter lets an initializer supply its logout service.
 */
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using WebScan.Services.Auth.Interfaces;

namespace WebScan.ViewModels.Interfaces
{
    public interface ILogoutPageViewModel : IPageViewModel
    {
        ILogoutService LogoutService { get; set; }
    }
}
