/*
 * Declares a pending flag, a sign-in status code and a typed result for an asynchronous request.
 */
namespace Google
{
    internal interface FutureAPIImpl<T>
    {
        bool Pending { get; }
        GoogleSignInStatusCode Status { get; }
        T Result { get; }
    }
}
