// Stand-in of Firebase Authentication for running the app off-device: accounts from the file that WEBSCAN_ACCOUNTS names, id tokens that prove the password.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;

namespace Firebase
{
    public class FirebaseException(string message) : Java.Lang.Exception(message) { }
    public class FirebaseNetworkException(string message) : FirebaseException(message) { }
}

namespace Firebase.Auth
{
    public class FirebaseAuthException(string message) : FirebaseException(message) { }
    public class FirebaseAuthInvalidCredentialsException(string message) : FirebaseAuthException(message) { }
    public class FirebaseAuthInvalidUserException(string message) : FirebaseAuthException(message) { }

    public interface IAuthResult { FirebaseUser User { get; } }

    class AuthResult(FirebaseUser user) : Java.Lang.Object, IAuthResult { public FirebaseUser User => user; }

    public class AuthCredential(string idToken) : Java.Lang.Object { internal string IdToken => idToken; }

    public static class GoogleAuthProvider
    {
        /// <summary>
        /// The access token is ignored here, unlike Firebase, which puts both tokens in the
        /// credential.
        /// </summary>
        public static AuthCredential GetCredential(string idToken, string accessToken) => new(idToken);
    }

    public class GetTokenResult(string token, IDictionary<string, Java.Lang.Object> claims) : Java.Lang.Object
    {
        public string Token => token;
        public IDictionary<string, Java.Lang.Object> Claims => claims;
    }

    public class FirebaseUser(Account account) : Java.Lang.Object
    {
        public string Email => account.Email;
        /// <summary>
        /// forceRefresh is ignored and the task has already finished, while Firebase's may refresh
        /// the token and finish later.
        /// </summary>
        public Android.Gms.Tasks.Task GetIdToken(bool forceRefresh) => new(new GetTokenResult(account.Token,
            new Dictionary<string, Java.Lang.Object> { ["email"] = new Java.Lang.String(account.Email), ["name"] = new Java.Lang.String(account.Name) }));
    }

    public record Account(string Email, string Password, string Name)
    {
        // P.S: P = base64url of {"email","name"}, S = hex HMAC-SHA256 of P keyed by the password.
        public string Token => Payload + "." + Sign(Payload);
        string Payload => Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(new { email = Email, name = Name })).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        string Sign(string payload) => Convert.ToHexStringLower(HMACSHA256.HashData(Encoding.UTF8.GetBytes(Password), Encoding.UTF8.GetBytes(payload)));

        // The account of the file whose password signed the token, or null.
        internal static Account Check(string token)
        {
            try
            {
                var parts = token.Split('.');
                var payload = parts[0].Replace('-', '+').Replace('_', '/');
                var json = JsonDocument.Parse(Convert.FromBase64String(payload.PadRight((payload.Length + 3) / 4 * 4, '=')));
                return Find(json.RootElement.GetProperty("email").GetString()) is { } account && account.Sign(parts[0]) == parts[1] ? account : null;
            }
            catch (Exception) { return null; }
        }

        // The file is read at each use: `EMAIL PASSWORD NAME` a line, blank lines and # lines skipped.
        internal static Account Find(string email)
        {
            var path = Environment.GetEnvironmentVariable("WEBSCAN_ACCOUNTS");
            return !File.Exists(path) ? null : File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#'))
                .Select(l => l.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries))
                .Select(p => new Account(p[0], p.ElementAtOrDefault(1) ?? "", p.ElementAtOrDefault(2)?.Trim() ?? ""))
                .FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }

    public class FirebaseAuth : Java.Lang.Object
    {
        public static FirebaseAuth Instance { get; } = new();
        public FirebaseUser CurrentUser { get; private set; }

        public Task<IAuthResult> SignInWithEmailAndPasswordAsync(string email, string password) => Device.Async(() =>
            SignIn(Known(email) is var account && account.Password == password ? account : throw new FirebaseAuthInvalidCredentialsException("The password is invalid.")));

        /// <summary>
        /// The id token is checked against the accounts file's passwords here, not verified with
        /// Google as in Firebase.
        /// </summary>
        public Task<IAuthResult> SignInWithCredentialAsync(AuthCredential credential) => Device.Async(() =>
            SignIn(Online() ?? Account.Check(credential.IdToken) ?? throw new FirebaseAuthInvalidCredentialsException("The supplied auth credential is malformed or has expired.")));

        /// <summary>
        /// Sends no email, unlike Firebase: it only looks the address up, failing offline or when
        /// the accounts file lacks it.
        /// </summary>
        public Task SendPasswordResetEmailAsync(string email) => Device.Async(() => Known(email));
        public void SignOut() => CurrentUser = null;
        IAuthResult SignIn(Account account) => new AuthResult(CurrentUser = new FirebaseUser(account));
        static Account Online() => Device.Online ? null : throw new FirebaseNetworkException("A network error has occurred.");
        static Account Known(string email) => Online() ?? Account.Find(email) ?? throw new FirebaseAuthInvalidUserException("There is no user record corresponding to this identifier.");
    }
}
