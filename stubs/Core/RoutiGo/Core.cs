// Replacement of the maker's shared mobile library (cross-platform part), with the members that WebScan calls.
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using ReactiveUI;
using RoutiGo.Mobile.Core.Services.Exception.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;

namespace RoutiGo.Mobile.Core.Services.Interfaces
{
    public interface ILoggingService
    {
        void Information(string message);
        void Error(System.Exception exception, string message);
        /// <summary>A logger whose lines name the given page.</summary>
        ILoggingService Bind(object page);
    }
}

namespace RoutiGo.Mobile.Core.Services
{
    /// <summary>Writes log lines to standard error, each naming its page.</summary>
    public class LoggingService(string page = null) : ILoggingService
    {
        public void Information(string message) => Write("INFO", message);

        public void Error(System.Exception exception, string message) => Write("ERROR", $"{message}: {exception}");

        public ILoggingService Bind(object page) => new LoggingService(page?.GetType().Name);

        private void Write(string level, string message) =>
            Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} [{page ?? "App"}] {message}");
    }
}

namespace RoutiGo.Mobile.Core.Services.Exception.Interfaces
{
    public interface IExceptionService
    {
        IObservable<string> ErrorMessages { get; }
        void Handle(System.Exception exception);
    }
}

namespace RoutiGo.Mobile.Core.ViewModels.Interfaces
{
    public interface IExceptionHandlingViewModel
    {
        IExceptionService ExceptionService { get; set; }
    }

    public interface IPageViewModel : IExceptionHandlingViewModel, IActivatableViewModel
    {
        ILoggingService LoggingService { get; set; }
    }
}

namespace RoutiGo.Mobile.Core.Views.Interfaces
{
    public interface ILoggingView
    {
        ILoggingService LoggingService { get; set; }
    }

    public interface IPageView<TViewModel> : IViewFor<TViewModel>, ILoggingView where TViewModel : class, IPageViewModel
    {
    }
}

namespace RoutiGo.Mobile.Core.Initializers.Interfaces
{
    using RoutiGo.Mobile.Core.Views.Interfaces;

    public interface IPageViewModelInitializer
    {
        IObservable<Unit> InitializeAsync(IPageViewModel pageViewModel, IScheduler scheduler);
    }

    public interface IPageViewInitializer
    {
        IObservable<Unit> InitAsync<TViewModel>(IPageView<TViewModel> view, IScheduler scheduler)
            where TViewModel : class, IPageViewModel;
    }
}

namespace RoutiGo.Mobile.Core.Extensions
{
    public static class ObservableExtensions
    {
        /// <summary>Connects now and never disconnects, so the work runs once and its result is replayed.</summary>
        public static IObservable<T> PermanentConnect<T>(this IConnectableObservable<T> observable)
        {
            observable.Connect();
            return observable;
        }
    }
}

namespace RoutiGo.Mobile.Camera.Models
{
    public class MediaFile
    {
        public byte[] Bytes { get; set; }
    }
}

namespace RoutiGo.Mobile.Camera.Services.Interfaces
{
    public interface IMediaService
    {
        IObservable<RoutiGo.Mobile.Camera.Models.MediaFile> TakePhoto();
    }
}

namespace RoutiGo.Mobile.Scan.Services.Interfaces
{
    public interface IScanService
    {
        /// <summary>Each barcode that the scanner reads.</summary>
        IObservable<string> Barcodes { get; }
    }
}
