/*
 * Wraps another page initializer: the inner one runs first, then a login exception service is
 * built from the page's logging service and assigned to the page. Init does this at once;
 * InitAsync hands the inner initializer, the factory method and the setter to a helper that runs
 * these steps on the scheduler.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using Splat;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using WebScan.Factory.Exceptions.Interfaces;
using WebScan.Services.Exception.Interfaces;
using WebScan.ViewModels.Initializers.Interfaces;

namespace WebScan.ViewModels.Initializers
{
    /// <summary>
    /// Replaces the page's exception service with one that maps the login failures.
    /// </summary>
    public class LoginViewModelInitializer : ILoginViewModelInitializer
    {
        private readonly IPageViewModelInitializer _pageViewModelInitializer;
        private readonly ILoginExceptionServiceFactory _loginExceptionServiceFactory;

        public LoginViewModelInitializer(IPageViewModelInitializer pageViewModelInitializer = null,
                                         ILoginExceptionServiceFactory loginExceptionServiceFactory = null)
        {
            // Both dependencies fall back to the locator when they are not passed in.
            _pageViewModelInitializer =
                pageViewModelInitializer ?? Locator.Current.GetService<IPageViewModelInitializer>();
            _loginExceptionServiceFactory =
                loginExceptionServiceFactory ?? Locator.Current.GetService<ILoginExceptionServiceFactory>();
        }

        public void Init(IPageViewModel viewModel)
        {
            // The login service is created after the inner initializer because it reads
            // viewModel.LoggingService, and it is assigned last so that it is the service the page
            // keeps.
            _pageViewModelInitializer.Init(viewModel);
            viewModel.ExceptionService = CreateExceptionHandler(viewModel);
        }

        public IObservable<Unit> InitAsync(IPageViewModel viewModel, IScheduler scheduler) =>
            PageViewModelInitializerHelper.InitAsync(_pageViewModelInitializer, viewModel, CreateExceptionHandler,
                                                     (model, exceptionService) => model.ExceptionService = exceptionService,
                                                     scheduler);

        /// <summary>
        /// Creates a fresh service on each call, around the model's logging service at that moment.
        /// </summary>
        private ILoginExceptionService CreateExceptionHandler(IPageViewModel viewModel) =>
            _loginExceptionServiceFactory.Create(viewModel.LoggingService);
    }
}
