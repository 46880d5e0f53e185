// Replacement of the maker's mobile library, Android part: page base classes and the view-side initializer.
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Android.Content;
using Android.Widget;
using ReactiveUI;
using ReactiveUI.AndroidX;
using RoutiGo.Mobile.Core.Extensions;
using RoutiGo.Mobile.Core.Initializers.Interfaces;
using RoutiGo.Mobile.Core.Platforms.Android.Extensions;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using RoutiGo.Mobile.Core.Views.Interfaces;
using Splat;

namespace RoutiGo.Mobile.Core.Platforms.Android.Extensions
{
    public static class ContextExtensions
    {
        public static void ShowToast(this Context context, string message) =>
            Toast.MakeText(context, message, ToastLength.Long).Show();
    }
}

namespace RoutiGo.Mobile.Core.Platforms.Android.Views
{
    public class BaseActivity<TViewModel> : ReactiveAppCompatActivity<TViewModel> where TViewModel : class
    {
    }
}

namespace RoutiGo.Mobile.Core.Platforms.Android.Views.Initializers
{
    /// <summary>
    /// Binds the page's logger and shows its view model's error messages as toasts.
    /// </summary>
    public class PageViewInitializer : IPageViewInitializer
    {
        public IObservable<Unit> InitAsync<TViewModel>(IPageView<TViewModel> view, IScheduler scheduler)
            where TViewModel : class, IPageViewModel =>
            Observable.Start(() => Locator.Current.GetService<ILoggingService>().Bind(view), scheduler)
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Do(loggingService =>
                      {
                          view.LoggingService = loggingService;
                          view.WhenAnyValue(x => x.ViewModel.ExceptionService)
                              .Where(exceptionService => exceptionService != null)
                              .Select(exceptionService => exceptionService.ErrorMessages)
                              .Switch()
                              .ObserveOn(RxApp.MainThreadScheduler)
                              .Subscribe(message => global::Android.App.Application.Context.ShowToast(message));
                      })
                      .Select(_ => Unit.Default)
                      .PublishLast()
                      .PermanentConnect();
    }
}
