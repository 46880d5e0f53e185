/*
 * Gives each page view model a logging service bound to it and an exception service built from
 * that logger. It then hooks activation, so the page logs when it is activated and deactivated and
 * becomes the target of ReactiveUI's global exception handler. Init does all of this
 * synchronously. InitAsync creates the services on a supplied scheduler, assigns them on the main
 * thread and returns a shared completion signal, which activation also waits on.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using RoutiGo.Mobile.Core.Extensions;
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using Splat;
using WebScan.Factory.Exceptions.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels.Initializers.Interfaces;
using WebScan.ViewModels.Interfaces;
using IExceptionServiceFactory = WebScan.Factory.Exceptions.Interfaces.IExceptionServiceFactory;
using IPageViewModelInitializer = RoutiGo.Mobile.Core.Initializers.Interfaces.IPageViewModelInitializer;

namespace WebScan.ViewModels.Initializers
{
    public class PageViewModelInitializer : WebScan.ViewModels.Initializers.Interfaces.IPageViewModelInitializer,
                                            IPageViewModelInitializer
    {
        private readonly ILoggingService _loggingService;
        private readonly IExceptionServiceFactory _exceptionServiceFactory;

        public PageViewModelInitializer(ILoggingService loggingService = null,
                                        IExceptionServiceFactory exceptionServiceFactory = null)
        {
            _loggingService = loggingService ?? Locator.Current.GetService<ILoggingService>();
            _exceptionServiceFactory = exceptionServiceFactory ?? Locator.Current.GetService<IExceptionServiceFactory>();
        }

        public void Init(IPageViewModel viewModel)
        {
            // Dependencies are assigned before WhenActivated is registered, so InitActivation can
            // rely on LoggingService and ExceptionService being set.
            InitDependencies(viewModel, CreateDependencies(viewModel));

            viewModel.WhenActivated(disposables => InitActivation(viewModel, disposables));
        }

        public IObservable<Unit> InitAsync(IPageViewModel viewModel, IScheduler scheduler)
        {
            // Creation runs on the given scheduler, assignment moves to the main thread, and then
            // control returns to the scheduler for subscribers. PublishLast shares one run of this
            // chain and replays its final Unit to later subscribers.
            var creationInit = Observable.Start(() => CreateDependencies(viewModel), scheduler)
                                         .ObserveOn(RxApp.MainThreadScheduler)
                                         .Do(dependencies => InitDependencies(viewModel, dependencies))
                                         .ObserveOn(scheduler)
                                         .Select(_ => Unit.Default)
                                         .PublishLast()
                                         .PermanentConnect();

            // Each activation waits on creationInit, so the activation logic never runs before the
            // services are assigned. If the page activates early, the logic runs once creation
            // completes. The subscription is disposed on deactivation.
            viewModel.WhenActivated(disposables =>
                                        creationInit.Do(_ => InitActivation(viewModel, disposables))
                                                    .Subscribe()
                                                    .DisposeWith(disposables));

            return creationInit;
        }

        /// <summary>
        /// Meets the second initializer interface's method by delegating to InitAsync.
        /// </summary>
        public IObservable<Unit> InitializeAsync(IPageViewModel pageViewModel, IScheduler scheduler)
        {
            return InitAsync(pageViewModel, scheduler);
        }

        private (IExceptionService exceptionService, ILoggingService loggingService) CreateDependencies(
            IPageViewModel viewModel)
        {
            // The bound logger returned by Bind, not the shared _loggingService, is what both the
            // page and its exception service use.
            var loggingService = _loggingService.Bind(viewModel);
            return (_exceptionServiceFactory.Create(loggingService), loggingService);
        }

        private static void InitDependencies(IPageViewModel viewModel,
                                             (IExceptionService exceptionService, ILoggingService loggingService) dependencies)
        {
            viewModel.ExceptionService = dependencies.exceptionService;
            viewModel.LoggingService = dependencies.loggingService;
        }

        private static void InitActivation(IPageViewModel viewModel,
                                           CompositeDisposable disposables)
        {
            viewModel.LoggingService.Information("Activated");

            // This is a global setting, so the most recently activated page handles every
            // unhandled ReactiveUI error. Deactivation does not reset it.
            RxApp.DefaultExceptionHandler = Observer.Create<Exception>(e => viewModel.ExceptionService.Handle(e));

            // Added to the activation disposables, so "Deactivated" is logged when the page
            // deactivates.
            Disposable.Create(() => viewModel.LoggingService.Information("Deactivated")).DisposeWith(disposables);
        }
    }
}
