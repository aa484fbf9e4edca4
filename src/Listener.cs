using System;
using System.Collections.Generic;
using System.Linq;
using Gameprotobuf;

/// <summary>
/// A set of room event handlers attached to a Dispatcher. Handlers are grouped (room, gachi,
/// network) so that a battle can drop one group at a time with Reset.
/// </summary>
public class Listener
{
    public Action OnNetworkOpen;
    public Action OnNetworkClose;

    public Action OnAcceptRoom;
    public Action OnObserverAcceptRoom;
    public Action OnCloseRoom;
    public Action<string> OnQuit;
    public Action<string> OnDisconnect;
    public Action<string> OnChangeMaster;
    public Action<uint> OnError;
    public Action<GameTalkMsg> OnGameTalk;

    public Action<AcceptBattleResultGachiMsg> OnResultGachi;
    public Action<string> OnEndGachi;

    private Dispatcher dispatcher;

    public string Desc { get; private set; }

    /// <summary>
    /// Attaches to the dispatcher, leaving the one it was attached to before.
    /// </summary>
    public void Listen(Dispatcher target)
    {
        Detach();
        dispatcher = target;
        if (dispatcher != null && !dispatcher.listeners.Contains(this))
        {
            dispatcher.listeners = new List<Listener>(dispatcher.listeners) { this };
        }
    }

    public void Detach()
    {
        if (dispatcher != null)
        {
            // A new list: a handler may detach while MultiManager runs the listeners (ForEach).
            dispatcher.listeners = dispatcher.listeners.Where(l => l != this).ToList();
            dispatcher = null;
        }
    }

    /// <summary>
    /// Drops the handlers of the groups asked for; desc says why, for the log.
    /// </summary>
    public void Reset(string desc, bool room, bool gachi, bool network)
    {
        Desc = desc;
        if (room)
        {
            OnAcceptRoom = null;
            OnObserverAcceptRoom = null;
            OnCloseRoom = null;
            OnQuit = null;
            OnDisconnect = null;
            OnChangeMaster = null;
            OnError = null;
            OnGameTalk = null;
        }
        if (gachi)
        {
            OnResultGachi = null;
            OnEndGachi = null;
        }
        if (network)
        {
            OnNetworkOpen = null;
            OnNetworkClose = null;
        }
    }

    public void EventRoom(Action onAcceptRoom, Action onCloseRoom, Action<string> onQuit, Action<string> onDisconnect, Action<string> onChangeMaster, Action<uint> onError)
    {
        OnAcceptRoom = onAcceptRoom;
        OnCloseRoom = onCloseRoom;
        OnQuit = onQuit;
        OnDisconnect = onDisconnect;
        OnChangeMaster = onChangeMaster;
        OnError = onError;
    }

    public void EventGachi(Action<AcceptBattleResultGachiMsg> onResultGachi, Action<string> onEndGachi)
    {
        OnResultGachi = onResultGachi;
        OnEndGachi = onEndGachi;
    }

    public void EventNetwork(Action onNetworkOpen, Action onNetworkClose)
    {
        OnNetworkOpen = onNetworkOpen;
        OnNetworkClose = onNetworkClose;
    }
}
