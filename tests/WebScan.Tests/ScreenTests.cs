/*
 * Drives the login, Google sign-in, password reset and main screens through typed, tapped and
 * keyboard input lines. Each test checks the printed screen, the current activity and the user
 * saved in storage. Saved reads that storage through the Splat locator, so it reflects what the
 * app itself persisted. Each test begins with Start or LogIn, which clears the cache and
 * relaunches the app.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Microsoft.AppCenter;
using Splat;
using WebScan.Android;
using WebScan.Android.View;
using WebScan.Resources;
using WebScan.Storage.Interfaces;

namespace WebScan.Tests
{
    /// <summary>
    /// The screens driven as a user does, through the device's input lines.
    /// </summary>
    [Collection("device")]
    public class ScreenTests
    {
        /// <summary>
        /// Blocks on the stored user and returns its name. The KeyNotFoundException that storage
        /// throws when no user is saved becomes null, which is how the logout test detects an
        /// emptied store.
        /// </summary>
        private static string Saved()
        {
            try
            {
                return Locator.Current.GetService<IUserStorage>().Get().Wait().Name;
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return null;
            }
        }

        [Fact]
        public void LoginSignsInOnlyWithTheRightPasswordAndNetwork()
        {
            TestDevice.Start();
            var screen = TestDevice.Run("type Username ann@example.com", "screen");
            Assert.Contains($"TitleText TextView text=\"{AppResources.LoginTitle}\"", screen);
            Assert.Contains("VersionText TextView text=\"1.0.0\"", screen);
            // With only a username typed, the login button stays disabled.
            Assert.Contains("LoginButton Button text=\"Login\" visible disabled", screen);

            screen = TestDevice.Run("type Password wrong", "tap LoginButton", "screen");
            Assert.Contains($"toast {AppResources.InvalidCredentialsErrorMessage}", screen);
            // The network is off only for the tap, so the network toast is the only result and the
            // app stays on LoginActivity.
            TestDevice.Run("network off", "type Password secret1", "tap LoginButton", "network on");
            Assert.Contains($"toast {AppResources.NetworkConnectionErrorMessage}", TestDevice.Run("screen"));
            Assert.IsType<LoginActivity>(Device.Current);

            // Sends the keyboard action from the password field, which still holds secret1. That
            // alone must sign in, with no tap on the button.
            TestDevice.Run("ime Password");
            TestDevice.Await<MainActivity>();
            Assert.Contains("fragment ScanningFragment", TestDevice.Run("screen"));
            // A successful login sets the AppCenter user id to the email and saves the user's
            // display name.
            Assert.Equal("ann@example.com", AppCenter.UserId);
            Assert.Equal("Ann Lee", Saved());
        }

        [Fact]
        public async Task GoogleSignInUsesTheDevicesAccountOrCancelsQuietly()
        {
            TestDevice.Start();
            var login = (LoginActivity)Device.Current;
            // Start cleared the Google account variable, so the command may fail or produce
            // nothing. Catch turns a failure into an empty sequence, and DefaultIfEmpty lets
            // awaiting an empty sequence finish without throwing.
            await login.ViewModel.GoogleLoginCommand.Execute().Catch(Observable.Empty<Models.User>()).DefaultIfEmpty();
            Device.Quiet();
            Assert.Same(login, Device.Current);
            Assert.DoesNotContain("toast", TestDevice.Run("screen"));

            // With an account on the device, the command returns Bob's user and the app moves to
            // MainActivity.
            Environment.SetEnvironmentVariable("WEBSCAN_GOOGLE_ACCOUNT", "bob@example.com");
            Assert.Equal("Bob Stone", (await login.ViewModel.GoogleLoginCommand.Execute()).Name);
            TestDevice.Await<MainActivity>();
            Assert.IsType<MainActivity>(Device.Current);
            Assert.Equal("Bob Stone", Saved());
        }

        [Fact]
        public void ForgotPasswordCarriesTheUsernameAndSendsTheEmail()
        {
            TestDevice.Start();
            TestDevice.Run("type Username ann@example.com");
            Device.Recreate();
            // The username typed on the login page survives a recreate and is carried into the
            // reset page when the button is tapped.
            Assert.Contains("Username EditText text=\"ann@example.com\"", TestDevice.Run("tap ForgotPasswordButton", "screen"));
            Assert.IsType<PasswordResetActivity>(Device.Current);

            TestDevice.Run("type Username nobody@example.com");
            Device.Recreate();
            // The reset page also keeps its typed username across a recreate. An unknown username
            // gets the invalid-username toast and leaves the field as typed.
            var screen = TestDevice.Run("tap PasswordResetButton", "screen");
            Assert.Contains("Username EditText text=\"nobody@example.com\"", screen);
            Assert.Contains($"toast {AppResources.InvalidUsernameErrorMessage}", screen);

            // After going home and returning, a known username brings up the confirmation dialog.
            // Answering yes closes it, and back returns to the login page.
            Device.Home();
            screen = TestDevice.Run("type Username ann@example.com", "tap PasswordResetButton", "screen");
            Assert.Contains($"dialog \"{AppResources.PasswordResetConfirmationTitle}\"", screen);
            TestDevice.Run("answer yes");
            Assert.Null(Device.Dialog);
            TestDevice.Run("back");
            Assert.IsType<LoginActivity>(Device.Current);
        }

        [Fact]
        public void MainScreenScansFirstAndLogsOutOnlyWhenConfirmed()
        {
            TestDevice.LogIn();
            var main = (MainActivity)Device.Current;
            // The main activity must be in sticky immersive mode, be the context handed out by the
            // locator, and have its view model bound.
            Assert.True(main.Window.DecorView.SystemUiVisibility.HasFlag((StatusBarVisibility)SystemUiFlags.ImmersiveSticky));
            Assert.Same(main, Locator.Current.GetService<IContextAccessor>().CurrentContext);
            Assert.NotNull(main.ViewModel);
            Assert.Contains("fragment ScanningFragment", TestDevice.Run("screen"));

            var screen = TestDevice.Run("tap LogoutButton", "screen");
            Assert.Contains($"dialog \"{AppResources.LogoutConfirmationTitle}\"", screen);
            // Answering no keeps the same activity and the saved user.
            TestDevice.Run("answer no");
            Assert.Same(main, Device.Current);
            Assert.Equal("Ann Lee", Saved());

            TestDevice.Run("tap LogoutButton", "answer yes");
            TestDevice.Await<LoginActivity>();
            // Answering yes leaves exactly one activity, the login page, and removes the saved
            // user.
            Assert.IsType<LoginActivity>(Assert.Single(Device.Activities));
            Assert.Null(Saved());
        }
    }
}
