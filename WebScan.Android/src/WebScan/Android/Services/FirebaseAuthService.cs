/*
 * Implements sign-in, sign-out and password reset against Firebase Authentication, turning each
 * task-based call into an observable. Email/password sign-in and Google sign-in both end in
 * CreateUser, which reads the signed-in user's ID token and builds a User from its name claim.
 * Firebase network and credential errors are translated into the app's own exception types before
 * they reach subscribers.
 */
using System;
using Android.App;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using Firebase;
using Firebase.Auth;
using ReactiveUI.AndroidX;
using WebScan.Exceptions;
using WebScan.Models;
using WebScan.Services.Auth.Interfaces;
using Exception = System.Exception;
using CurrentActivity = Plugin.CurrentActivity.CrossCurrentActivity;
using System.Reactive.Linq;
using Unit = System.Reactive.Unit;
using Task = Android.Gms.Tasks.Task;
using System.Reactive.Threading.Tasks;
using Android.Gms.Extensions;

namespace WebScan.Android.Services
{
    public class FirebaseAuthService : IFirebaseAuthService
    {
        private readonly GoogleSignInOptions _googleSignInOptions;
        public FirebaseAuthService()
        {
            // The options are built once and request an ID token, which GoogleLogin later turns
            // into a Firebase credential, along with the account email.
            _googleSignInOptions = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
                .RequestIdToken("YOUR_GOOGLE_WEB_CLIENT_ID.apps.googleusercontent.com")!
                .RequestEmail()
                .Build();
        }

        /// <summary>
        /// Null when no user is signed in.
        /// </summary>
        public string CurrentUserEmail => FirebaseAuth.Instance.CurrentUser?.Email;

        public IObservable<User> Login(string username, string password)
        {
            return FirebaseAuth.Instance.SignInWithEmailAndPasswordAsync(username, password)
                .ToObservable()
                .Catch((FirebaseNetworkException e) => { throw new NetworkException(); })
                .Catch((FirebaseAuthException e) =>
                {
                    if (e is FirebaseAuthInvalidCredentialsException or FirebaseAuthInvalidUserException)
                    {
                        throw new InvalidCredentialsException();
                    }

                    throw e;
                })
                .SelectMany(CreateUser);
        }

        public IObservable<User> GoogleLogin()
        {
            // Fails through the observable, not by throwing, when there is no current activity or
            // it is not a ReactiveAppCompatActivity.
            if (CurrentActivity.Current.Activity is not ReactiveAppCompatActivity activity)
            {
                return Observable.Throw<User>(new NullReferenceException("Activity is null"));
            }

            var signInClient = GoogleSignIn.GetClient(activity, _googleSignInOptions);
            return activity.StartActivityForResultAsync(signInClient.SignInIntent!, 100)
               .ToObservable()
               .Select(activityResult => GoogleSignIn.GetSignedInAccountFromIntent(activityResult.Item2!))
               .Select(signInTask => (GoogleSignInAccount)signInTask.GetResult(Java.Lang.Class.FromType(typeof(ApiException))))
               .Catch((ApiException e) =>
               {
                   // A cancelled sign-in is reported as a user cancellation and kept apart from
                   // other Google sign-in failures.
                   if (e.StatusCode == GoogleSignInStatusCodes.SignInCancelled)
                   {
                       throw new GoogleAuthCancelledException();
                   }

                   throw new GoogleAuthException();
               })
               .Select(googleAccount => GoogleAuthProvider.GetCredential(googleAccount.IdToken!, null!))
               .SelectMany(credential => FirebaseAuth.Instance!.SignInWithCredentialAsync(credential).ToObservable())
               .Catch((FirebaseNetworkException e) => { throw new NetworkException(); })
               .SelectMany(CreateUser);
        }

        /// <summary>
        /// SignOut runs on the default scheduler, and the observable emits one Unit when it
        /// returns.
        /// </summary>
        public IObservable<Unit> Logout() => Observable.Start(() => FirebaseAuth.Instance.SignOut());

        public IObservable<Unit> ResetPassword(string email)
        {
            // Uses the same error mapping as Login, but it ends with completion rather than
            // producing a User.
            return FirebaseAuth.Instance.SendPasswordResetEmailAsync(email)
                .ToObservable()
                .Catch((FirebaseNetworkException e) => { throw new NetworkException(); })
                .Catch((FirebaseAuthException e) =>
                {
                    if (e is FirebaseAuthInvalidCredentialsException or FirebaseAuthInvalidUserException)
                    {
                        throw new InvalidCredentialsException();
                    }

                    throw e;
                });
        }

        private IObservable<User> CreateUser(IAuthResult authResult)
        {
            return authResult.User
                .GetIdToken(false)
                .AsAsync<GetTokenResult>()
                .ToObservable()
                .Select(tokenResult => (string?)(tokenResult.Claims.ContainsKey("name") 
                    ? tokenResult.Claims["name"] 
                    : null))
                .Select(name => new User { Name = name! });
        }
    }
}
