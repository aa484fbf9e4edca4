// Stand-in for the Google Sign-In Unity plugin (Google.GoogleSignInStatusCode), a platform sign-in service: a plain
// stand-in. src only names the type (the Status property of Google.FutureAPIImpl<T>) and reads none of its values,
// so it declares none.
namespace Google
{
    public enum GoogleSignInStatusCode
    {
    }
}
