/*
 * Lets a user request a password reset for a username, in a portrait activity laid out under the
 * status bar. OnCreate builds the view model from saved state or from the launching intent's
 * extras, sets the localized texts, and starts the page view initializer once. When initialization
 * finishes, on the main thread, the username and reset command are bound, the keyboard's Done or
 * Enter key runs the command, and an overlay shows while the command executes. On each activation
 * the view model's confirmation alert is registered with the alert service. The username travels
 * under one key through CreateIntent, OnSaveInstanceState and CreateViewModel.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using RoutiGo.Mobile.Core.Extensions;
using RoutiGo.Mobile.Core.Initializers.Interfaces;
using RoutiGo.Mobile.Core.Platforms.Android.Views;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using RoutiGo.Mobile.Core.Views.Interfaces;
using WebScan.Android.Services.Interfaces;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.ViewModels;
using WebScan.ViewModels.Initializers.Interfaces;
using Splat;
using static ReactiveUI.ControlFetcherMixin;

namespace WebScan.Android.View
{
    [Activity(
        Theme = "@style/TransparentStatusBarTheme",
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PasswordResetActivity : BaseActivity<PasswordResetViewModel>,
        IPageView<PasswordResetViewModel>, INavigationService
    {
        private readonly IAlertService _alertService = Locator.Current.GetService<IAlertService>();

        private const string UsernameKey = "UsernameKey";

        TextView TitleText { get; set; }
        EditText Username { get; set; }
        Button PasswordResetButton { get; set; }
        ImageButton BackButton { get; set; }
        FrameLayout Overlay { get; set; }
        FrameLayout RootLayout { get; set; }
        public ILoggingService LoggingService { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.PasswordResetPage);
            this.WireUpControls();

            // Saved state takes priority over the intent extras, so a recreated activity keeps the
            // last saved username rather than the one it was launched with; with neither, the
            // username is null.
            ViewModel = CreateViewModel(savedInstanceState ?? Intent?.Extras);

            // From API level 30 (R) the window is told not to fit system windows; older versions
            // get the same edge-to-edge layout through system UI flags on the root layout.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                Window?.SetDecorFitsSystemWindows(false);
            }
            else
            {
                RootLayout.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
            }

            TitleText.Text = WebScan.Resources.AppResources.PasswordResetTitle;
            Username.Hint = WebScan.Resources.AppResources.UsernamePlaceholder;
            PasswordResetButton.Text = WebScan.Resources.AppResources.PasswordResetButtonText;

            BackButton.Events().Click
                .Do(_ => OnBackPressed())
                .Subscribe();

            // PublishLast with a permanent connection starts initialization here, once, without
            // waiting for a subscriber. A later subscriber, such as each activation below, gets
            // the completed result at once instead of running initialization again.
            var creation = Locator.Current.GetService<IPageViewInitializer>()
               .InitAsync(this, RxApp.TaskpoolScheduler)
               .ObserveOn(RxApp.MainThreadScheduler)
               .Do((e) =>
               {

                   this.Bind(ViewModel, x => x.Username, x => x.Username.Text);
                   this.BindCommand(ViewModel, x => x.ResetPasswordCommand, x => x.PasswordResetButton);

                   // Either the IME Done action or a hardware Enter key event counts as submitting
                   // the form.
                   this.Username.Events().EditorAction
                       .Select(eventArgs => (
                           eventArgs.ActionId == global::Android.Views.InputMethods.ImeAction.Done) ||
                                            (eventArgs.Event?.KeyCode == Keycode.Enter)
                       )
                       .Where(keyboardEnterPressed => keyboardEnterPressed)
                       .Select(_ => Unit.Default)
                       .InvokeCommand(this, x => x.ViewModel.ResetPasswordCommand);

                   // The overlay is Visible while the reset request runs and Gone otherwise.
                   this.WhenAnyObservable(x => x.ViewModel.ResetPasswordCommand.IsExecuting)
                        .Select(isExecuting => isExecuting ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .BindTo(this, x => x.Overlay.Visibility);
               })
               .PublishLast()
               .PermanentConnect();

            // Each activation waits for initialization and registers the confirmation alert
            // against the current view model; registration is repeated whenever the view model
            // changes, and each registration is removed on deactivation.
            this.WhenActivated((disposables) =>
            {

                // After initialization has completed, the work moves to the task pool before it
                // subscribes to view model changes.
                creation.ObserveOn(RxApp.TaskpoolScheduler)
                    .Do((e) =>
                    {
                        this.WhenAnyValue(x => x.ViewModel)
                            .Where(viewModel => viewModel != null)
                            .Do((viewModel) =>
                            {
                                _alertService.RegisterAlert(viewModel.ResetPasswordConfirmation, this)
                                    .DisposeWith(disposables);
                            })
                            .Subscribe()
                            .DisposeWith(disposables);
                    })
                    .Subscribe()
                    .DisposeWith(disposables);
            });
        }

        /// <summary>
        /// The username is stored under the same key that CreateViewModel reads, so the new
        /// activity starts with it.
        /// </summary>
        public static Intent CreateIntent(Context packageContext, PasswordResetViewModel passwordResetViewModel)
        {
          var intent = new Intent(packageContext, typeof(PasswordResetActivity));
          intent.PutExtra(UsernameKey, passwordResetViewModel.Username);
          return intent;
        }

        protected override void OnSaveInstanceState (Bundle outState)
        {
          base.OnSaveInstanceState (outState);
          outState.PutString (UsernameKey, ViewModel?.Username);
        }

        protected PasswordResetViewModel CreateViewModel (Bundle bundle)
        {
          return new PasswordResetViewModel (bundle?.GetString (UsernameKey), this);
        }

        /// <summary>
        /// Any call to these navigation members throws NotSupportedException.
        /// </summary>
        public IObservable<Unit> Navigate<TPageViewModel>(TPageViewModel pageViewModel = null) where TPageViewModel : class, IPageViewModel
        {
            throw new NotSupportedException();
        }

        public IObservable<Unit> NavigateBack()
        {
            throw new NotSupportedException();
        }

        public IObservable<Unit> PopTo<TViewModel>()
        {
            throw new NotSupportedException();
        }
    }
}
