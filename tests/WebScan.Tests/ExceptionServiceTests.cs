/*
 * Tests that each exception service turns a handled exception into the messages on its
 * ErrorMessages stream, and decides what it logs and when it forces a logout. Each check goes
 * through Shown, which subscribes only for one Handle call. Fake logging and logout services
 * record what the service does to them. The 401 test depends on the order of calls: Init has to
 * come before a forced logout can happen.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Refit;
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using WebScan.Exceptions;
using WebScan.Models.Interfaces;
using WebScan.Resources;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Exception;

namespace WebScan.Tests
{
    public class ExceptionServiceTests
    {
        /// <summary>
        /// Only Error calls are recorded, so Errors.Count is the number of exceptions the service
        /// chose to log. Information calls are dropped, and Bind returns the same instance.
        /// </summary>
        private class RecordingLogger : ILoggingService
        {
            public readonly List<string> Errors = new List<string>();
            public void Information(string message) { }
            public void Error(Exception exception, string message) => Errors.Add(message);
            public ILoggingService Bind(object page) => this;
        }

        /// <summary>
        /// Forced counts executions of ForceLogoutCommand. The ImmediateScheduler delivers the
        /// command's output on the calling thread, so the count can be read right after Handle
        /// returns.
        /// </summary>
        private class CountingLogoutService : ILogoutService
        {
            public int Forced;
            public CountingLogoutService() =>
                ForceLogoutCommand = ReactiveCommand.Create(() => { Forced++; }, outputScheduler: System.Reactive.Concurrency.ImmediateScheduler.Instance);
            public ReactiveCommand<Unit, Unit> LogoutCommand => null;
            public ReactiveCommand<Unit, Unit> ForceLogoutCommand { get; }
            public Interaction<IAlert, bool> LogoutConfirmation => null;
        }

        /// <summary>
        /// Collects what one Handle call publishes, then disposes the subscription so later calls
        /// cannot add to this list. An empty result means the service showed nothing.
        /// </summary>
        private static List<string> Shown(IExceptionService service, Exception exception)
        {
            var shown = new List<string>();
            using (service.ErrorMessages.Subscribe(shown.Add))
                service.Handle(exception);
            return shown;
        }

        /// <summary>
        /// ApiException.Create is asynchronous and reads the response, so the helper is awaited and
        /// only the status code differs between calls.
        /// </summary>
        private static async Task<ApiException> Api(HttpStatusCode status) =>
            await ApiException.Create(new HttpRequestMessage(HttpMethod.Get, "http://server/x"), HttpMethod.Get,
                                      new HttpResponseMessage(status), new RefitSettings());

        [Fact]
        public async Task BaseServiceMapsNetworkAndServerErrorsAndLogsOnlyTheUnknown()
        {
            var logger = new RecordingLogger();
            var service = new ExceptionService(logger);

            // Both connection failures get the same network message. The 500 response gets the
            // server message, and none of the three is logged.
            Assert.Equal(new[] { AppResources.NetworkConnectionErrorMessage }, Shown(service, new HttpRequestException()));
            Assert.Equal(new[] { AppResources.NetworkConnectionErrorMessage }, Shown(service, new NetworkException()));
            Assert.Equal(new[] { AppResources.InternalServerErrorMessage }, Shown(service, await Api(HttpStatusCode.InternalServerError)));
            Assert.Empty(logger.Errors);
            // Only an exception the service does not recognise reaches the logger, so the error
            // count goes from zero to exactly one.
            Assert.Equal(new[] { AppResources.UnknownErrorMessage }, Shown(service, new InvalidOperationException()));
            Assert.Single(logger.Errors);
        }

        [Fact]
        public async Task AuthorizedServiceForcesLogoutOn401OnlyOnceItHasALogoutService()
        {
            var service = new AuthorizedExceptionService(new RecordingLogger());
            // Before Init, a 401 is shown as an ordinary message, like 403 and 500.
            Assert.Equal(new[] { AppResources.UnauthorizedAccessErrorMessage }, Shown(service, await Api(HttpStatusCode.Unauthorized)));
            Assert.Equal(new[] { AppResources.ForbiddenErrorMessage }, Shown(service, await Api(HttpStatusCode.Forbidden)));
            Assert.Equal(new[] { AppResources.InternalServerErrorMessage }, Shown(service, await Api(HttpStatusCode.InternalServerError)));

            var logout = new CountingLogoutService();
            service.Init(logout);
            // Once Init has supplied a logout service, a 401 publishes nothing and runs
            // ForceLogoutCommand exactly once.
            Assert.Empty(Shown(service, await Api(HttpStatusCode.Unauthorized)));
            Assert.Equal(1, logout.Forced);
        }

        [Fact]
        public void LoginAndPasswordResetServicesMapTheirOwnFailures()
        {
            var logger = new RecordingLogger();
            var login = new LoginExceptionService(logger);
            Assert.Equal(new[] { AppResources.InvalidCredentialsErrorMessage }, Shown(login, new InvalidCredentialsException()));
            Assert.Equal(new[] { AppResources.GoogleLoginFailedErrorMessage }, Shown(login, new GoogleAuthException()));
            // A cancelled Google sign-in publishes no message, while a network failure still gets
            // the shared network message.
            Assert.Empty(Shown(login, new GoogleAuthCancelledException()));
            Assert.Equal(new[] { AppResources.NetworkConnectionErrorMessage }, Shown(login, new NetworkException()));
            Assert.Empty(logger.Errors);

            var reset = new PasswordResetExceptionService(logger);
            // The same InvalidCredentialsException that the login service reports as bad
            // credentials is reported by the reset service as an unknown username. The shared
            // logger is still expected to hold no errors from the login checks.
            Assert.Equal(new[] { AppResources.InvalidUsernameErrorMessage }, Shown(reset, new InvalidCredentialsException()));
        }
    }
}
