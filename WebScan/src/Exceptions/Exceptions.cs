/*
 * Four exception types with no members of their own, told apart only by their type when caught.
 */
using System;

namespace WebScan.Exceptions
{
    public class NetworkException : Exception
    {
    }

    public class InvalidCredentialsException : Exception
    {
    }

    public class GoogleAuthException : Exception
    {
    }

    public class GoogleAuthCancelledException : Exception
    {
    }
}
