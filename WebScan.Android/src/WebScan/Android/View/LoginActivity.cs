/*
 * The app's launcher login screen. It inflates the layout, looks up its controls, builds a
 * LoginViewModel that it hands itself to as the navigation service, and restores any saved
 * username. After an asynchronous page initializer finishes, a chain of steps runs on alternating
 * threads: it shows the app version, wires keyboard handling, and binds the fields and commands to
 * the view model. When the view model asks to navigate, Navigate opens the main screen or the
 * password reset screen.
 */
using Android.App;
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ReactiveUI;
using Splat;
using WebScan.Services.Interfaces;
using WebScan.Resources;
using WebScan.Services.Auth.Interfaces;
using WebScan.ViewModels;
using WebScan.Factory.Interfaces;
using WebScan.ViewModels.Initializers.Interfaces;
using System.Reactive.Linq;
using System.Reactive;
using ReactiveUI.AndroidX;
using RoutiGo.Mobile.Core.Platforms.Android.Extensions;
using RoutiGo.Mobile.Core.Platforms.Android.Views;
using RoutiGo.Mobile.Core.Services.Interfaces;
using RoutiGo.Mobile.Core.Views.Interfaces;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using RoutiGo.Mobile.Core.Initializers.Interfaces;




namespace WebScan.Android.View
{
    /// <summary>
    /// Login page view
    /// </summary>
    [Activity(MainLauncher = true, WindowSoftInputMode = SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait,
        Theme = "@style/TransparentStatusBarTheme")]
    public class LoginActivity : BaseActivity<LoginViewModel>, IPageView<LoginViewModel>, INavigationService
    {
        /// <summary>
        /// Bundle key written by OnSaveInstanceState and read back by CreateViewModel, so the
        /// username survives the activity being recreated.
        /// </summary>
        private const string UsernameKey = "Username";

        /// <summary>
        /// These properties are filled by WireUpControls from the views in activity_login, and stay
        /// null until that call.
        /// </summary>
        private TextView TitleText { get; set; }
        private TextView SubtitleText { get; set; }
        private EditText Username { get; set; }
        private EditText Password { get; set; }
        private Button LoginButton { get; set; }
        private TextView VersionText { get; set; }
        private FrameLayout Overlay { get; set; }
        private FrameLayout RootLayout { get; set; }
        private Button ForgotPasswordButton { get; set; }
        
        /// <summary>
        /// Hides the soft keyboard for the window that the given view belongs to, using the view's
        /// window token.
        /// </summary>
        private void HideKeyboard(global::Android.Views.View view)
        {
            var inputManager = (InputMethodManager)GetSystemService(InputMethodService);
            
            inputManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        public ILoggingService LoggingService { get; set; }

        /// <summary>
        /// On Create Activity
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            this.SetContentView(Resource.Layout.activity_login);
            
            // Must come after SetContentView, because it looks views up in the inflated layout.
            // Must come before the property accesses below, which would otherwise hit null
            // controls.
            this.WireUpControls();

            ViewModel = CreateViewModel(savedInstanceState);

            // On API 30 and above the window is told not to fit system windows, so content draws
            // behind the transparent status bar. Older versions get the same layout through the
            // legacy fullscreen flags on the root layout.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                Window?.SetDecorFitsSystemWindows(false);
            }
            else
            {
                RootLayout.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
            }

            TitleText.Text = AppResources.LoginTitle;
            SubtitleText.Text = AppResources.LoginSubtitle;
            LoginButton.Text = AppResources.LoginButtonText;
            ForgotPasswordButton.Text = AppResources.ForgotPasswordText;

            Username.Hint = AppResources.UsernamePlaceholder;
            Password.Hint = AppResources.PasswordPlaceholder;

            // The initializer runs on the task pool. Each later Do runs on the scheduler named
            // just before it. The version text and the bindings touch views, so they run on the
            // main thread. The event subscriptions are created on the task pool, but each handler
            // switches back to the main thread before it touches UI.
            Locator.Current
                .GetService<IPageViewInitializer>()
                .InitAsync(this, RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(_ =>
                {
                    try
                    {
                        // Reads this app's own package info; a NameNotFoundException is logged and
                        // the version text is left unset.
                        var info = PackageManager.GetPackageInfo(PackageName, 0);
                        VersionText.Text = info.VersionName;
                    }
                    catch (PackageManager.NameNotFoundException exception)
                    {
                        LoggingService.Error(exception, "Failed get app version");
                    }
                })
                .ObserveOn(RxApp.TaskpoolScheduler)
                .Do(_ =>
                {
                    // Whenever the root layout gains focus, the keyboard is hidden.
                    RootLayout.Events()
                        .FocusChange
                        .Where(eventArgs => eventArgs.HasFocus)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Do(_ => HideKeyboard(RootLayout))
                        .Subscribe();

                    // login on enter
                    Username
                        .Events()
                        .EditorAction
                        .Select(eventArgs => eventArgs.ActionId == ImeAction.Next
                                             || eventArgs.Event?.KeyCode == Keycode.Enter)
                        .Where(keyboardEnterPressed => keyboardEnterPressed)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Do(_ => Password.RequestFocus())
                        .Subscribe();

                    // Done or Enter on the password field sends Unit into LoginCommand, which
                    // honours the command's CanExecute just as the button does.
                    Password
                        .Events()
                        .EditorAction
                        .Select(eventArgs => eventArgs.ActionId == ImeAction.Done
                                             || eventArgs.Event?.KeyCode == Keycode.Enter)
                        .Where(keyboardEnterPressed => keyboardEnterPressed)
                        .Select(e => Unit.Default)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .InvokeCommand(this, x => x.ViewModel.LoginCommand);
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(_ =>
                {
                    // Two-way bindings, so text typed in the fields and view model changes, such
                    // as a restored Username, stay in step.
                    this.Bind(ViewModel, x => x.Username, x => x.Username.Text);

                    this.Bind(ViewModel, x => x.Password, x => x.Password.Text);

                    this.BindCommand(ViewModel, x => x.ForgotPasswordCommand, x => x.ForgotPasswordButton);
                    
                    // The overlay shows while login runs: IsExecuting true gives Visible, false
                    // gives Gone.
                    this.WhenAnyObservable(x => x.ViewModel.LoginCommand.IsExecuting)
                            .Select(isLoginExecuting => isLoginExecuting ? ViewStates.Visible : ViewStates.Gone)
                            .ObserveOn(RxApp.MainThreadScheduler)
                            .BindTo(this, x => x.Overlay.Visibility);
                    
                    // Clicking executes LoginCommand, and the button's enabled state follows the
                    // command's CanExecute.
                    this.BindCommand(ViewModel, x => x.LoginCommand, x => x.LoginButton);
                })
                .Subscribe();
        }
        
        /// <summary>
        /// MainViewModel is matched on the generic type argument, not the instance. The NewTask and
        /// ClearTask flags drop the login screen from the back stack, so Back does not return to
        /// it. A PasswordResetViewModel opens the reset screen. Any other view model completes
        /// without navigating.
        /// </summary>
        public IObservable<Unit> Navigate<TPageViewModel>(TPageViewModel pageViewModel) where TPageViewModel: class, IPageViewModel
        {
            if (typeof(TPageViewModel) == typeof(MainViewModel))
            {
                return Observable.Start(() =>
                {
                    var intent = new Intent(this, typeof(MainActivity));
                
                    intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                
                    StartActivity(intent);
                });
            }

            switch (pageViewModel)
            {
                case PasswordResetViewModel passwordResetViewModel:
                    // PasswordResetActivity.CreateIntent builds the intent from the given view
                    // model.
                    return Observable.Start(() => StartActivity(PasswordResetActivity.CreateIntent(this, passwordResetViewModel)));
                default:
                    return Observable.Return(Unit.Default);
            }
        }

        /// <summary>
        /// Login is the root screen, so backward navigation is rejected with NotSupportedException.
        /// </summary>
        public IObservable<Unit> NavigateBack()
        {
            throw new NotSupportedException();
        }

        public IObservable<Unit> PopTo<TViewModel>()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// On first launch the bundle is null, so Username stays null. After the activity is
        /// recreated, for example on a configuration change, a saved "alice" is read back.
        /// </summary>
        private LoginViewModel CreateViewModel(Bundle bundle)
        {
            // Only the navigation service is passed in; the other dependencies keep their null defaults.
            var viewModel = new LoginViewModel(this);

            viewModel.Username = bundle?.ContainsKey(UsernameKey) == true ? bundle.GetString(UsernameKey) : null;

            return viewModel;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            
            // Null, empty or whitespace-only usernames are not saved, so CreateViewModel finds no
            // key and leaves Username null.
            if (!string.IsNullOrWhiteSpace(ViewModel?.Username))
            {
                outState.PutString(UsernameKey, ViewModel?.Username);
            }
        }
    }
}
