namespace BriteLix
{
    /// <summary>
    /// A service kept by SF (the service locator): SF calls Init once on the new instance when it
    /// is first asked for.
    /// </summary>
    public interface IService
    {
        void Init();
    }
}
