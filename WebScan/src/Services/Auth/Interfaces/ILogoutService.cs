using System.Reactive;
using ReactiveUI;
using WebScan.Models.Interfaces;

namespace WebScan.Services.Auth.Interfaces
{
    public interface ILogoutService
    {
        /// <summary>
        /// Asks LogoutConfirmation first and logs out only on yes.
        /// </summary>
        ReactiveCommand<Unit, Unit> LogoutCommand { get; }

        ReactiveCommand<Unit, Unit> ForceLogoutCommand { get; }

        Interaction<IAlert, bool> LogoutConfirmation { get; }
    }
}
