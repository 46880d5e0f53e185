// Stand-in of Google Play services (tasks, Google sign-in) for running the app off-device: the device's Google account is WEBSCAN_GOOGLE_ACCOUNT.
using System;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.OS;
using Firebase.Auth;

namespace Android.Gms.Tasks
{
    // A finished task: its result, or the exception that it failed with.
    public class Task(Java.Lang.Object result, Exception error = null) : Java.Lang.Object
    {
        internal Java.Lang.Object Result => result;
        internal Exception Error => error;
        public Java.Lang.Object GetResult(Java.Lang.Class exceptionType) => error == null ? result : throw error;
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static System.Threading.Tasks.Task<T> AsAsync<T>(this Tasks.Task task) where T : Java.Lang.Object =>
            task.Error == null ? System.Threading.Tasks.Task.FromResult((T)task.Result) : System.Threading.Tasks.Task.FromException<T>(task.Error);
    }
}

namespace Android.Gms.Common.Apis
{
    public class ApiException(int statusCode) : Java.Lang.Exception(statusCode + ": ")
    {
        public int StatusCode => statusCode;
    }
}

namespace Android.Gms.Auth.Api.SignIn
{
    public class GoogleSignInOptions : Java.Lang.Object
    {
        public static readonly GoogleSignInOptions DefaultSignIn = new();

        public class Builder(GoogleSignInOptions options) : Java.Lang.Object
        {
            public Builder RequestIdToken(string serverClientId) => this;
            public Builder RequestEmail() => this;
            public GoogleSignInOptions Build() => new();
        }
    }

    public static class GoogleSignInStatusCodes
    {
        public const int SignInCancelled = 12501;
    }

    public class GoogleSignInAccount(Account account) : Java.Lang.Object
    {
        public string IdToken => account.Token;
    }

    public class GoogleSignInClient : Java.Lang.Object
    {
        public Intent SignInIntent => new(Application.Context, typeof(SignInHubActivity));
    }

    public static class GoogleSignIn
    {
        internal const string AccountKey = "account";
        public static GoogleSignInClient GetClient(Activity activity, GoogleSignInOptions options) => new();

        // No account picked is a cancel, offline a network error (7), an account missing from the accounts file a failure (12500).
        public static Tasks.Task GetSignedInAccountFromIntent(Intent data) => data?.Extras?.GetString(AccountKey) is not { } email ? new(null, new ApiException(GoogleSignInStatusCodes.SignInCancelled))
            : !Device.Online ? new(null, new ApiException(7))
            : Account.Find(email) is { } account ? new(new GoogleSignInAccount(account)) : new(null, new ApiException(12500));
    }

    // The account picker: it picks the device's Google account at once, or cancels when there is none.
    class SignInHubActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            var email = Environment.GetEnvironmentVariable("WEBSCAN_GOOGLE_ACCOUNT");
            if (string.IsNullOrEmpty(email)) SetResult(Result.Canceled);
            else SetResult(Result.Ok, new Intent().PutExtra(GoogleSignIn.AccountKey, email));
            Finish();
        }
    }
}
