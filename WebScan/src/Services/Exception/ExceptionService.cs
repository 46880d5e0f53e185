/*
 * Turns exceptions into user-facing messages published on ErrorMessages. Network failures and
 * Refit 500 responses map to fixed resource strings. Anything else is logged and reported as an
 * unknown error. Subclasses override Handle for their own cases, and use SendErrorMessage or
 * base.Handle for the rest.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Refit;
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using WebScan.Exceptions;
using WebScan.Resources;
using Splat;
using ILoggingService = RoutiGo.Mobile.Core.Services.Interfaces.ILoggingService;

namespace WebScan.Services.Exception
{
    public class ExceptionService : IExceptionService
    {
        /// <summary>
        /// A plain Subject, so messages sent while nobody subscribes to ErrorMessages are lost
        /// rather than replayed.
        /// </summary>
        private readonly Subject<string> _errorMessages = new Subject<string>();

        public ExceptionService(ILoggingService loggingService = null)
        {
            LoggingService = loggingService ?? Locator.Current.GetService<ILoggingService>();
        }

        public ILoggingService LoggingService { get; }

        /// <summary>
        /// AsObservable hides the subject, so consumers can only listen and cannot push messages
        /// themselves.
        /// </summary>
        public IObservable<string> ErrorMessages => _errorMessages.AsObservable();

        public virtual void Handle(System.Exception exception)
        {
            switch (exception)
            {
                case HttpRequestException _:
                case NetworkException _:
                    SendErrorMessage(AppResources.NetworkConnectionErrorMessage);

                    break;
                case ApiException apiException when apiException.StatusCode == HttpStatusCode.InternalServerError:
                    SendErrorMessage(AppResources.InternalServerErrorMessage);

                    break;
                default:
                    // Only this default branch logs. The network and server-error cases just emit
                    // a message.
                    LoggingService.Error(exception, "Exception occured");
                    SendErrorMessage(AppResources.UnknownErrorMessage);

                    break;
            }
        }

        protected void SendErrorMessage(string message) => _errorMessages.OnNext(message);
    }
}
