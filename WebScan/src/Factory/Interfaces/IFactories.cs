using System.Net.Http;
using WebScan.Services.Interfaces;
using WebScan.ViewModels;

namespace WebScan.Factory.Interfaces
{
    public interface IViewModelsFactory
    {
        PasswordResetViewModel CreatePasswordResetViewModel(string username, INavigationService navigationService);
    }

    /// <summary>
    /// Creates a client for the app's server that sends the user's token.
    /// </summary>
    public interface IHttpClientFactory
    {
        HttpClient Create();
    }
}
