/*
 * Builds a password reset model for a username; the model resolves its auth service and
 * initializer from the locator itself.
 */
using WebScan.Factory.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels;

namespace WebScan.Factory
{
    public class ViewModelsFactory : IViewModelsFactory
    {
        public PasswordResetViewModel CreatePasswordResetViewModel(string username, INavigationService navigationService) =>
            new PasswordResetViewModel(username, navigationService);
    }
}
