/*
 * Sets up the password reset page in two stages: the shared page initializer runs, then a
 * password-reset exception service built from the page's logging service replaces its exception
 * service. Init does both stages at once on the calling thread. InitAsync hands the factory and
 * the assignment to PageViewModelInitializerHelper, which chains them after the shared setup
 * completes. The shared activation handler reads viewModel.ExceptionService each time an error
 * arrives, so later unhandled Rx errors reach the replacement.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using Splat;
using WebScan.Factory.Exceptions.Interfaces;
using WebScan.Services.Exception.Interfaces;
using WebScan.ViewModels.Initializers.Interfaces;
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;

namespace WebScan.ViewModels.Initializers
{
    /// <summary>
    /// Replaces the page's exception service with one that maps invalid credentials to an
    /// invalid-username message.
    /// </summary>
    public class PasswordResetPageViewModelInitializer : IPasswordResetPageViewModelInitializer
    {
        private readonly IPageViewModelInitializer _pageViewModelInitializer;
        private readonly IPasswordResetExceptionServiceFactory _passwordResetExceptionServiceFactory;

        public PasswordResetPageViewModelInitializer(IPageViewModelInitializer pageViewModelInitializer = null,
                                                     IPasswordResetExceptionServiceFactory
                                                         passwordResetExceptionServiceFactory = null)
        {
            // A null argument falls back to the Splat locator, and an explicit argument is used as
            // given.
            _pageViewModelInitializer =
                pageViewModelInitializer ?? Locator.Current.GetService<IPageViewModelInitializer>();
            _passwordResetExceptionServiceFactory = passwordResetExceptionServiceFactory ??
                                                    Locator.Current.GetService<
                                                        IPasswordResetExceptionServiceFactory>();
        }

        /// <summary>
        /// The shared Init runs first. It sets LoggingService, which the factory needs, and its
        /// generic exception service is then overwritten.
        /// </summary>
        public void Init(IPageViewModel viewModel)
        {
            _pageViewModelInitializer.Init(viewModel);

            // The synchronous path creates and assigns on the caller's thread, without a
            // main-thread hop.
            InitExceptionHandler(viewModel, CreateExceptionHandler(viewModel));
        }

        public IObservable<Unit> InitAsync(IPageViewModel viewModel, IScheduler scheduler)
        {
            // The returned observable is already connected, so the work starts even if no one
            // subscribes. It completes only after the replacement is assigned.
            return PageViewModelInitializerHelper.InitAsync(_pageViewModelInitializer, viewModel,
                                                            CreateExceptionHandler, InitExceptionHandler, scheduler);
        }

        /// <summary>
        /// Relies on LoggingService already being set by the shared initializer.
        /// </summary>
        private IPasswordResetExceptionService CreateExceptionHandler(
            IPageViewModel viewModel) => _passwordResetExceptionServiceFactory.Create(viewModel.LoggingService);

        /// <summary>
        /// Its wider parameter types let this method group serve as the helper's
        /// dependencyInitializer, with TViewModel as IPageViewModel.
        /// </summary>
        private static void InitExceptionHandler(IExceptionHandlingViewModel viewModel,
                                                 IExceptionService exceptionService) =>
            viewModel.ExceptionService = exceptionService;
    }
}
