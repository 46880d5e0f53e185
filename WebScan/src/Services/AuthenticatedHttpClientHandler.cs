/*
 * HTTP message handler that stamps each outgoing request with a bearer token from the supplied
 * delegate just before sending, then passes the request to the inner handler.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace WebScan.Services
{
    public class AuthenticatedHttpClientHandler: DelegatingHandler
    {
        private readonly Func<Task<string>> _getToken;

        /// <summary>
        /// Without an inner handler, a new HttpClientHandler ends the pipeline.
        /// </summary>
        public AuthenticatedHttpClientHandler(Func<Task<string>> getToken, HttpMessageHandler innerHandler = null)
        : base(innerHandler ?? new HttpClientHandler())
        {
            _getToken = getToken ?? throw new ArgumentNullException(nameof(getToken));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The token is fetched for every request, so a refreshed token takes effect at once.
            // Any existing Authorization header is overwritten.
            var token = await _getToken().ConfigureAwait(false);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
