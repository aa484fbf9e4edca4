namespace FacebookMessage
{
    /// <summary>
    /// The login message. Its version is the version of the login data layout; StorageManager adds it to
    /// the database key, so a database written under one version is opened with the key of that version.
    /// </summary>
    public class Login
    {
        public const int CURRENT_VERSION = 1;

        public int Version = CURRENT_VERSION;

        public int GetVersion()
        {
            return Version;
        }
    }
}
