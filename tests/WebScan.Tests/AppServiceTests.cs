using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Firebase.Auth;
using ReactiveUI;
using Refit;
using RoutiGo.Mobile.Camera.Models;
using RoutiGo.Mobile.Core.ViewModels.Interfaces;
using Splat;
using WebScan.Android.Services;
using WebScan.Exceptions;
using WebScan.Factory.Service.Interfaces;
using WebScan.Models;
using WebScan.Models.Interfaces;
using WebScan.Resources;
using WebScan.Services.Auth.Interfaces;
using WebScan.Services.Interfaces;
using WebScan.Storage.Interfaces;
using WebScan.ViewModels;

namespace WebScan.Tests
{
    /// <summary>
    /// The app's services through App's and DependencyRegistrator's registrations, on the stand-ins.
    /// </summary>
    [Collection("device")]
    public class AppServiceTests
    {
        /// <summary>
        /// Declares no negative option, so the dialog shows the OK button alone, as the alert test
        /// expects.
        /// </summary>
        private class PlainAlert : IAlert
        {
            public string Title => "Note";
            public string Message => "Plain";
            public string PositiveOption => "OK";
        }

        /// <summary>
        /// Records the view-model type of each Navigate call and finishes every navigation at once
        /// with one Unit, so navigating commands complete in the test.
        /// </summary>
        private class RecordingNavigation : INavigationService
        {
            public readonly List<Type> Pages = new List<Type>();

            public IObservable<Unit> Navigate<TPageViewModel>(TPageViewModel pageViewModel = null)
                where TPageViewModel : class, IPageViewModel
            {
                Pages.Add(typeof(TPageViewModel));
                return Observable.Return(Unit.Default);
            }

            public IObservable<Unit> NavigateBack() => Observable.Return(Unit.Default);

            public IObservable<Unit> PopTo<TViewModel>() => Observable.Return(Unit.Default);
        }

        public AppServiceTests() => TestDevice.Start();

        private static T Get<T>() => Locator.Current.GetService<T>();

        /// <summary>
        /// A missing user-storage entry comes out as KeyNotFoundException, which counts as no saved
        /// user, as a null does.
        /// </summary>
        private static async Task<bool> HasSavedUser()
        {
            try
            {
                return await Get<IUserStorage>().Get() != null;
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Subscribing to Handle shows the dialog; the returned getter reads the answer later and
        /// gives null until the dialog is answered.
        /// </summary>
        private static Func<bool?> Ask(Interaction<IAlert, bool> interaction, IAlert alert)
        {
            bool? answer = null;
            Device.Run(() => interaction.Handle(alert).Subscribe(output => answer = output));
            return () => answer;
        }

        [Fact]
        public void AlertServiceAnswersWithTheButtonOrCancel()
        {
            var interaction = new Interaction<IAlert, bool>();
            Device.Run(() => new AlertService().RegisterAlert(interaction, Device.Current));
            var plain = Ask(interaction, new PlainAlert());
            Assert.Contains("dialog \"Note\" \"Plain\" [OK]\n", Device.Screen());
            // Back does not answer a one-button alert: the answer stays null until OK is pressed.
            Device.Back();
            Assert.Null(plain());
            Device.Answer(true);
            Assert.True(plain());

            var alert = new Alert { Title = "Sure?", Message = "Go", PositiveOption = "Yes", NegativeOption = "No" };
            var refused = Ask(interaction, alert);
            Device.Answer(false);
            Assert.False(refused());
            // With a negative option, Back cancels the alert, which answers false like the No
            // button.
            var cancelled = Ask(interaction, alert);
            Device.Back();
            Assert.False(cancelled());
        }

        [Fact]
        public async Task AuthServiceSavesTheUserOnlyAfterASignInAndDeletesItOnLogout()
        {
            var authService = Get<IAuthService>();
            await Assert.ThrowsAsync<InvalidCredentialsException>(async () => await authService.Login("ann@example.com", "wrong"));
            // An address missing from the accounts file gives the same InvalidCredentialsException
            // as a wrong password.
            await Assert.ThrowsAsync<InvalidCredentialsException>(async () => await authService.Login("nobody@example.com", "secret1"));
            Device.Online = false;
            await Assert.ThrowsAsync<NetworkException>(async () => await authService.Login("ann@example.com", "secret1"));
            Device.Online = true;
            Assert.False(await HasSavedUser());

            await authService.Login("ann@example.com", "secret1");
            Assert.Equal("Ann Lee", (await Get<IUserStorage>().Get()).Name);
            Assert.Equal("ann@example.com", Get<IFirebaseAuthService>().CurrentUserEmail);

            await authService.Logout();
            Assert.Null(FirebaseAuth.Instance.CurrentUser);
            Assert.False(await HasSavedUser());
            // After logout, resetting an unknown address also fails with
            // InvalidCredentialsException.
            await Assert.ThrowsAsync<InvalidCredentialsException>(async () =>
                await Get<IFirebaseAuthService>().ResetPassword("nobody@example.com"));
        }

        [Fact]
        public async Task PhotoReachesTheServerWithTheUsersTokenAndIsRefusedWithout()
        {
            // Signing in first gives the upload the account's token, which the server checks.
            await Get<IFirebaseAuthService>().Login("bob@example.com", "hunter22");
            var bytes = new byte[] { 0xFF, 0xD8, 0xFF, 1, 2, 3 };
            await Get<IPhotoService>().Send(new MediaFile { Bytes = bytes }, "PKG-1");
            // The server prefixes each upload with a running count and earlier uploads may remain,
            // so any file with these bytes passes.
            Assert.Contains(Directory.GetFiles(Path.Combine(TestDevice.Uploads, "PKG-1")),
                            file => File.ReadAllBytes(file).AsSpan().SequenceEqual(bytes));

            FirebaseAuth.Instance.SignOut();
            // After sign-out the server refuses with 401, which reaches the caller as Refit's
            // ApiException.
            var refused = await Assert.ThrowsAsync<ApiException>(async () =>
                await Get<IPhotoService>().Send(new MediaFile { Bytes = bytes }, "PKG-1"));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);

            var server = Environment.GetEnvironmentVariable("WEBSCAN_SERVER");
            // An address without a scheme: resolving the service succeeds, and the failure comes
            // only on Send, as UriFormatException.
            Environment.SetEnvironmentVariable("WEBSCAN_SERVER", "127.0.0.1:5080");
            IPhotoService misconfigured;
            try
            {
                misconfigured = Get<IPhotoService>();
            }
            finally
            {
                // Restored in finally so the wrong address cannot reach later tests, even if
                // resolving throws.
                Environment.SetEnvironmentVariable("WEBSCAN_SERVER", server);
            }
            await Assert.ThrowsAsync<UriFormatException>(async () =>
                await misconfigured.Send(new MediaFile { Bytes = bytes }, "PKG-1"));
        }

        [Fact]
        public async Task LogoutServiceSignsOutWhenConfirmedOrForcedOnly()
        {
            var navigation = new RecordingNavigation();
            var logoutService = Get<ILogoutServiceFactory>().Create(navigation);
            var answer = false;
            var asked = 0;
            // Counts each confirmation asked and answers with the current value of answer.
            logoutService.LogoutConfirmation.RegisterHandler(context =>
            {
                asked++;
                context.SetOutput(answer);
            });
            await Get<IAuthService>().Login("ann@example.com", "secret1");

            // Refused: the user stays signed in and no page is opened.
            await logoutService.LogoutCommand.Execute();
            Assert.NotNull(FirebaseAuth.Instance.CurrentUser);
            Assert.Empty(navigation.Pages);

            answer = true;
            // Confirmed: Firebase's user and the saved user are gone and the login page is opened.
            await logoutService.LogoutCommand.Execute();
            Assert.Null(FirebaseAuth.Instance.CurrentUser);
            Assert.False(await HasSavedUser());
            Assert.Equal(new[] { typeof(LoginViewModel) }, navigation.Pages);

            await Get<IAuthService>().Login("ann@example.com", "secret1");
            await logoutService.ForceLogoutCommand.Execute();
            Assert.Null(FirebaseAuth.Instance.CurrentUser);
            // Only the two LogoutCommand runs asked; ForceLogoutCommand signs out without asking
            // and still navigates, adding a second page.
            Assert.Equal(2, asked);
            Assert.Equal(2, navigation.Pages.Count);
        }

        [Fact]
        public async Task PasswordResetNeedsAUsernameAndConfirmsTheEmail()
        {
            // A username of one space, which the first assertion shows cannot be reset.
            var viewModel = new PasswordResetViewModel(" ", new RecordingNavigation());
            IAlert confirmation = null;
            viewModel.ResetPasswordConfirmation.RegisterHandler(context =>
            {
                confirmation = context.Input;
                context.SetOutput(true);
            });
            Assert.False(await viewModel.ResetPasswordCommand.CanExecute.FirstAsync());

            viewModel.Username = "ann@example.com";
            // CanExecute may update after the username changes, so the test waits up to five
            // seconds for true instead of reading it once.
            await viewModel.ResetPasswordCommand.CanExecute.Where(canExecute => canExecute).FirstAsync().Timeout(TimeSpan.FromSeconds(5));
            await viewModel.ResetPasswordCommand.Execute();
            Assert.Equal(AppResources.PasswordResetConfirmationTitle, confirmation.Title);
        }
    }
}
