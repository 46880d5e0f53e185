/*
 * Creates HttpClients for App.ServerAddress whose handler is given a function returning an auth
 * token.
 */
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Splat;
using WebScan.Factory.Interfaces;
using WebScan.Services;
using WebScan.Services.Auth.Interfaces;

namespace WebScan.Factory
{
    public class HttpClientFactory : IHttpClientFactory
    {
        public HttpClient Create()
        {
            var authTokenService = Locator.Current.GetService<IAuthTokenService>();
            // The token service is looked up once per client; each call of the lambda takes the
            // first value the Token stream then yields, and fails if the stream completes without
            // one.
            return new HttpClient(new AuthenticatedHttpClientHandler(() => authTokenService.Token.FirstAsync().ToTask()))
            {
                BaseAddress = App.ServerAddress
            };
        }
    }
}
