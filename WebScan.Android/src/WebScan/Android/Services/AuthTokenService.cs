/*
 * Provides the signed-in Firebase user's ID token as a single-value observable, or null when no
 * user is signed in or the fetch fails.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Android.Gms.Extensions;
using Firebase.Auth;
using WebScan.Services.Auth.Interfaces;

namespace WebScan.Android.Services
{
    public class AuthTokenService : IAuthTokenService
    {
        /// <summary>
        /// GetIdToken(false) allows a cached token, and each read of the property builds a new
        /// observable.
        /// </summary>
        public System.IObservable<string> Token => FirebaseAuth.Instance.CurrentUser
            ?.GetIdToken(false).AsAsync<GetTokenResult>().ToObservable()
            .Select(tokenResult => tokenResult.Token)
            .Catch((System.Exception _) => Observable.Return<string>(null))
            ?? Observable.Return<string>(null);
    }
}
