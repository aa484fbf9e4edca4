// Stand-in for the Google Play Games plugin for Unity, a platform service: plain stand-ins for the types that the
// plugin's interfaces kept in src (GooglePlayGames.BasicApi.*, GooglePlayGames.IClientImpl) name in their
// signatures. src calls no member of them and reads none of their values, so they declare none; the parts of
// BasicApi that src already has are not repeated here.
namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails
    {
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
    }

    public enum SelectUIStatus
    {
    }

    public struct SavedGameMetadataUpdate
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }
}
