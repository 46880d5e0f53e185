/*
 * Shows a confirmation web page for a scanned barcode inside a fragment, with back and photo
 * buttons bound to the view model's commands. When the view is created, the controls are wired and
 * the page view initializer runs. After a process restore, the view model is rebuilt from the
 * barcode that OnSaveInstanceState stored. The view model's Url is loaded into the WebView, and
 * the progress bar is hidden once the page has loaded. Every subscription made in OnViewCreated
 * goes into one CompositeDisposable, which OnDestroyView releases.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using ReactiveUI;
using RoutiGo.Mobile.Core.Initializers.Interfaces;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Core.Views.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels;
using Splat;
using static ReactiveUI.AndroidX.ControlFetcherMixin;

namespace WebScan.Android.View
{
    public class ConfirmationFragment : ReactiveUI.AndroidX.ReactiveFragment<ConfirmationViewModel>,
        IPageView<ConfirmationViewModel>
    {
        private const string BarcodeKey = "BarcodeKey";

        WebView ConfirmationPage { get; set; }
        ProgressBar ConfirmationProgressBar { get; set; }
        Button BackButton { get; set; }
        Button PhotoButton { get; set; }
        public ILoggingService LoggingService { get; set; }

        private CompositeDisposable _creationDisposables;

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.ConfirmationPage, container, false);
        }

        public override void OnViewCreated(global::Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.WireUpControls(view);

            // Released in OnDestroyView, so a recreated view starts with its own subscriptions only.
            _creationDisposables = new CompositeDisposable();

            // The initializer runs on the task pool, and its subscription belongs to this view, so
            // it is cancelled when the view is destroyed.
            Splat.Locator.Current.GetService<IPageViewInitializer>()
                .InitAsync(this, RxApp.TaskpoolScheduler)
                .Subscribe()
                .DisposeWith(_creationDisposables);

            if (savedInstanceState != null)
            {
                var barcode = savedInstanceState.GetString(BarcodeKey);
                // A null barcode comes back when the state was saved with no view model, because
                // OnSaveInstanceState then stores null; with nothing to show, the fragment backs
                // out.
                if (barcode != null)
                    ViewModel = new ConfirmationViewModel(barcode, (MainActivity)this.Activity);
                else
                    Activity.OnBackPressed();
            }

            // The progress bar stays visible until the web view client's callback sets it to Gone.
            ConfirmationPage.SetWebViewClient(new LoadingWebViewClient(() => ConfirmationProgressBar.Visibility = ViewStates.Gone));

            BackButton.Text = WebScan.Resources.AppResources.ConfirmationButtonBack;
            PhotoButton.Text = WebScan.Resources.AppResources.ConfirmationButtonPhoto;

            // WhenAnyValue also emits the current value, so a view model set before this point
            // (including the restored one) still loads its page, and each later non-null
            // assignment loads its own Url.
            this.WhenAnyValue(x => x.ViewModel)
                .Where(viewModel => viewModel != null)
                .Do((viewModel) =>
                {
                    ConfirmationPage.LoadUrl(viewModel.Url);
                })
                .Subscribe()
                .DisposeWith(_creationDisposables);

            this.WhenActivated((disposables) =>
            {
                this.BindCommand(ViewModel, x => x.BackCommand, x => x.BackButton)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, x => x.PhotoCommand, x => x.PhotoButton)
                    .DisposeWith(disposables);
            })
                .DisposeWith(_creationDisposables);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _creationDisposables?.Dispose();
        }

        public override void OnSaveInstanceState (Bundle outState)
        {
          base.OnSaveInstanceState (outState);
          // When there is no view model this stores null, which makes a restored fragment back out
          // instead of building a view model.
          outState.PutString (BarcodeKey, ViewModel?.Barcode);
        }
    }
}
