/*
 * Sign-in contracts with each operation as an observable: the app-level service, a lower-level one
 * that also yields the user, reports the signed-in e-mail and resets passwords, and a stream of
 * tokens.
 */
using System;
using System.Reactive;
using WebScan.Models;

namespace WebScan.Services.Auth.Interfaces
{
    public interface IAuthService
    {
        IObservable<Unit> Login(string username, string password);
        IObservable<User> GoogleLogin();
        IObservable<Unit> Logout();
    }

    public interface IFirebaseAuthService
    {
        string CurrentUserEmail { get; }
        IObservable<User> Login(string username, string password);
        IObservable<User> GoogleLogin();
        IObservable<Unit> Logout();
        IObservable<Unit> ResetPassword(string email);
    }

    public interface IAuthTokenService
    {
        IObservable<string> Token { get; }
    }
}
