/*
 * Initializers fill in a page view model's services after it is built: Init does so at once, and
 * InitAsync does so as an observable on the given scheduler.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels.Interfaces;

namespace WebScan.ViewModels.Initializers.Interfaces
{
    public interface IPageViewModelInitializer
    {
        void Init(IPageViewModel viewModel);
        IObservable<Unit> InitAsync(IPageViewModel viewModel, IScheduler scheduler);
    }

    public interface IPasswordResetPageViewModelInitializer : IPageViewModelInitializer
    {
    }

    public interface ILoginViewModelInitializer : IPageViewModelInitializer
    {
    }

    public interface ILogoutPageViewModelInitializer
    {
        /// <summary>
        /// Takes the navigation service as well, since a logout service needs one to reach the
        /// login page.
        /// </summary>
        IObservable<Unit> InitAsync(ILogoutPageViewModel viewModel, INavigationService navigationService,
                                    IScheduler scheduler);
    }
}
