/*
 * Chains page-specific setup after the shared page initialization. Once the base services are in
 * place, it builds extra dependencies with the factory on the given scheduler and assigns them on
 * the main thread. It returns a shared Unit signal that is observed on that scheduler.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using RoutiGo.Mobile.Core.Extensions;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using WebScan.ViewModels.Initializers.Interfaces;

namespace WebScan.ViewModels.Initializers
{
    public static class PageViewModelInitializerHelper
    {
        public static IObservable<Unit> InitAsync<TViewModel, TDependency>(IPageViewModelInitializer
                                                                               pageViewModelInitializer,
                                                                           TViewModel viewModel,
                                                                           Func<TViewModel, TDependency> dependencyFactory,
                                                                           Action<TViewModel, TDependency>
                                                                               dependencyInitializer,
                                                                           IScheduler scheduler)
            where TViewModel : IPageViewModel
        {
            // The dependency factory runs only after the base InitAsync emits, so it can read
            // services that the base step assigned. PublishLast lets every subscriber share this
            // one run and receive its final Unit.
            return pageViewModelInitializer.InitAsync(viewModel, scheduler)
                                           .Select(_ => dependencyFactory(viewModel))
                                           .ObserveOn(RxApp.MainThreadScheduler)
                                           .Do(handler => dependencyInitializer(viewModel, handler))
                                           .ObserveOn(scheduler)
                                           .Select(_ => Unit.Default)
                                           .PublishLast()
                                           .PermanentConnect();
        }
    }
}
