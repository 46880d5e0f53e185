/*
 * Initializes a logout page view model in two stages. First the shared page setup runs through the
 * common page initializer, giving the page its logging and exception services. Then a logout
 * service and an authorized exception service are created and wired to the view model. The
 * exception service is given the logout service, so that an unauthorized API response forces a
 * logout. The helper creates the services on the given scheduler and assigns them on the main
 * thread.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using RoutiGo.Mobile.Core.Services.Interfaces;
using Splat;
using WebScan.Factory.Exceptions.Interfaces;
using WebScan.Factory.Service.Interfaces;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Exception.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels.Initializers.Interfaces;
using WebScan.ViewModels.Interfaces;

namespace WebScan.ViewModels.Initializers
{
    public class LogoutPageViewModelInitializer : ILogoutPageViewModelInitializer
    {
        private readonly ILogoutServiceFactory _logoutServiceFactory;
        private readonly IPageViewModelInitializer _pageViewModelInitializer;
        private readonly IAuthorizedExceptionServiceFactory _authorizedExceptionServiceFactory;

        public LogoutPageViewModelInitializer(IPageViewModelInitializer pageViewModelInitializer = null,
                                              ILogoutServiceFactory logoutServiceFactory = null,
                                              IAuthorizedExceptionServiceFactory authorizedExceptionServiceFactory = null)
        {
            _pageViewModelInitializer =
                pageViewModelInitializer ?? Locator.Current.GetService<IPageViewModelInitializer>();
            _logoutServiceFactory = logoutServiceFactory ?? Locator.Current.GetService<ILogoutServiceFactory>();
            _authorizedExceptionServiceFactory = authorizedExceptionServiceFactory ??
                                                 Locator.Current.GetService<IAuthorizedExceptionServiceFactory>();
        }

        /// <summary>
        /// The lambda puts off reading viewModel.LoggingService until the shared setup has assigned
        /// the logging service bound to this page. That service is then passed to the authorized
        /// exception service factory.
        /// </summary>
        public IObservable<Unit> InitAsync(ILogoutPageViewModel viewModel, INavigationService navigationService,
                                           IScheduler scheduler) =>
            PageViewModelInitializerHelper.InitAsync(_pageViewModelInitializer, viewModel,
                                                     _ => CreateDependencies(navigationService, viewModel.LoggingService),
                                                     InitDependencies, scheduler);

        /// <summary>
        /// Both services are built from the navigation service and logging service of this page, so
        /// they are created only after the shared setup has completed.
        /// </summary>
        private (ILogoutService, IAuthorizedExceptionService) CreateDependencies(INavigationService navigationService,
                                                                                 ILoggingService loggingService) =>
            (_logoutServiceFactory.Create(navigationService), _authorizedExceptionServiceFactory.Create(loggingService));

        private static void InitDependencies(ILogoutPageViewModel viewModel,
                                             (ILogoutService logoutService, IAuthorizedExceptionService exceptionService) dependencies)
        {
            (var logoutService, var exceptionService) = dependencies;
            // Init must run before the service reaches the view model. Otherwise a 401 it handles
            // would only show a message instead of forcing the logout.
            exceptionService.Init(logoutService);
            viewModel.LogoutService = logoutService;
            // These assignments run after the shared page setup has already assigned its own
            // services.
            viewModel.ExceptionService = exceptionService;
        }
    }
}
