/*
 * Page view model shown after login; its constructor hands itself to a Splat-resolved page
 * initializer on the task pool, and it exposes settable logging and exception services not
 * assigned within this class.
 */
using RoutiGo.Mobile.Core.Initializers.Interfaces;
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using ReactiveUI;
using Splat;

namespace WebScan.ViewModels
{
    public class MainViewModel : BaseViewModel, IPageViewModel
    {
        public MainViewModel()
        {
            Locator.Current
                .GetService<IPageViewModelInitializer>()
                .InitializeAsync(this, RxApp.TaskpoolScheduler);
        }

        public ILoggingService LoggingService { get; set; }
        public IExceptionService ExceptionService { get; set; }
    }
}
