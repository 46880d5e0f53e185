/*
 * Combines the Firebase auth service with local user storage. Each login stores the user that
 * Firebase returns, and logout signs out and deletes the stored user together. Any dependency not
 * passed to the constructor is resolved from the Splat locator.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using WebScan.Models;
using WebScan.Services.Auth.Interfaces;
using WebScan.Storage.Interfaces;

namespace WebScan.Services.Auth
{
    public class AuthService : IAuthService
    {
        private readonly IFirebaseAuthService _firebaseAuthService;
        private readonly IUserStorage _userStorage;

        public AuthService(IFirebaseAuthService firebaseAuthService = null,
                           IUserStorage userStorage = null)
        {
            _firebaseAuthService = firebaseAuthService ?? Splat.Locator.Current.GetService<IFirebaseAuthService>();
            _userStorage = userStorage ?? Splat.Locator.Current.GetService<IUserStorage>();
        }

        /// <summary>
        /// SelectMany runs Save after sign-in, so the result emits only once the user has been
        /// stored. A failure in either step ends the observable with that error.
        /// </summary>
        public IObservable<Unit> Login(string username, string password) =>
            _firebaseAuthService.Login(username, password)
                                .SelectMany(user => _userStorage.Save(user));

        /// <summary>
        /// Unlike Login, this passes the saved user on to the caller once Save has finished.
        /// </summary>
        public IObservable<User> GoogleLogin() =>
            _firebaseAuthService.GoogleLogin()
                                .SelectMany(user => _userStorage.Save(user)
                                                                .Select(_ => user));

        /// <summary>
        /// ForkJoin waits for both the sign-out and the delete to finish and combines their last
        /// values into a single Unit. If either one fails, the result fails.
        /// </summary>
        public IObservable<Unit> Logout() =>
            _firebaseAuthService.Logout()
                                .ForkJoin(_userStorage.Delete(), (_, __) => Unit.Default);
    }
}
