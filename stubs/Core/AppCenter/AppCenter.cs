// Replacement of the App Center SDK: keeps the user id that it is given and logs it.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string UserId { get; private set; }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            Console.Error.WriteLine($"AppCenter user id: {userId}");
        }
    }
}
