/*
 * Monitors a WebSocket connection's liveness from a persistent Unity GameObject. Create wires the
 * socket's open, close and message events and starts a connect timeout that closes the service if
 * the socket does not open in time. On open, a per-frame check closes the service once no message
 * has arrived for ConnectTimeOut seconds, and a System.Timers timer sends PING packets every
 * TimePing seconds. Every deserialized incoming message refreshes lastReceivedPong. A socket close
 * or a failed liveness check runs StopPing, which stops both, unsubscribes the handlers and
 * destroys the GameObject.
 */
using System;
using System.Timers;
using Battle;
using Gameprotobuf;
using UnityEngine;
using WebSocketSharp;

[BasicView]
public class HeartBeat : BetterBehaviour
{
    public enum StateEnum
    {
        Connecting = 0,
        Open = 1,
        Closing = 2,
        Closed = 3
    }

    public string Url;
    public WebSocket WebSocket;
    public float TimeOut = 10;
    public StateEnum State;


    /// <summary>
    /// Time.time of the last successfully deserialized incoming message of any type, not only PONG;
    /// the per-frame check compares against it.
    /// </summary>
    public float lastReceivedPong;
    public Run checkNetworkOK;
    public R connectTimeout;
    

    private MultiService service;
    private System.Timers.Timer pingTimer;
    public bool isActiveStop;


    public static HeartBeat Create(string name, MultiService service, string url, WebSocket ws)
    {
        GameObject go = new GameObject(name);
        var i = go.AddComponent<HeartBeat>();
        i.WebSocket = ws;
        i.service = service;
        // Setup reads WebSocket and service, so both must be assigned before this call; Url is not
        // used by Setup.
        i.Setup(service);
        i.Url = url;

        return i;
    }

    public void Setup(MultiService service)
    {
        DontDestroyOnLoad(this.gameObject);

        WebSocket.OnOpen += OnMultiOpen;
        WebSocket.OnClose += OnMultiClose;
        WebSocket.OnMessage += OnMultiMessage;
        // If OnMultiOpen never aborts this within ConnectTimeOut seconds, a still-open or
        // connecting service is closed.
        connectTimeout = RunUtil.RunAfter(this, AppData.GameSetting.ConnectTimeOut, () =>
            {
                if (service != null && service.IsOpenOrConnecting)
                    service.CloseConnection();
            }
        );
    }

    //--------------------------------------------------------
    public bool IsOpen
    {
        get { return WebSocket != null && WebSocket.ReadyState == WebSocketState.Open; }
    }

    //--------------------------------------------------------
    public void Ping()
    {
        // Also skips while ActiveStopSentMsg has sending disabled, so the server sees no pings
        // during that window.
        if (!IsOpen || !service.isAllowSentMsg)
            return;

        WebSocket.SendAsync(Message(MessagePackage.MessageCode.PING, MessagePackage.PackageType.ROOM, new byte[] { }),
            null);
    }

    //--------------------------------------------------------
    public void Minimize()
    {
        if (!IsOpen)
            return;

        WebSocket.SendAsync(
            Message(MessagePackage.MessageCode.MINIMIZE, MessagePackage.PackageType.ROOM, new byte[] { }), null);
    }

    //--------------------------------------------------------
    public static byte[] Message(MessagePackage.MessageCode type, MessagePackage.PackageType packageType, byte[] byteArr)
    {
        var msg = new MessagePackage
        {
            Type = type,
            package_type = packageType,
            Msg = byteArr
        };

        return MessagePackage.SerializeToBytes(msg);
    }

    //------------------------------------------------------
    public void StopPing()
    {
        // Handlers are removed before destruction so later socket events do not reach this
        // component; the Unity null check keeps a repeated call from destroying the GameObject
        // twice.
        RunUtils.AbortSafe(checkNetworkOK);
        if (pingTimer != null)
            pingTimer.Stop();
        if (WebSocket != null)
        {
            WebSocket.OnClose -= OnMultiClose;
            WebSocket.OnOpen -= OnMultiOpen;
            WebSocket.OnMessage -= OnMultiMessage;
        }

        if (this != null)
            Destroy(this.gameObject);
    }

    //-------------------------------------------------------
    public void OnMultiOpen(object sender, EventArgs e)
    {
        ThreadUtil.ForceRunMainThread(() =>
        {
            lastReceivedPong = Time.time;
            RunUtil.Abort(connectTimeout);
            checkNetworkOK = Run.EachFrame(() =>
            {
                var outTime = AppData.GameSetting.ConnectTimeOut;
                // With lastReceivedPong 100 and ConnectTimeOut 10, the check fires on the first
                // frame after Time.time passes 110.
                if (lastReceivedPong + outTime < Time.time)
                {
                    RunUtils.AbortSafe(checkNetworkOK);
                    StopPing();
                    if (service != null && service.IsOpenOrConnecting)
                        service.CloseConnection();
                }
            });

            pingTimer = new System.Timers.Timer();
            // Elapsed is raised on a thread-pool thread, so Ping runs off the main thread and
            // touches only the socket and the service flag.
            pingTimer.Elapsed += (object o, ElapsedEventArgs ev) =>
            {
                Ping();
            };

            // TimePing is in seconds and Interval in milliseconds, so a TimePing of 5 gives 5000.
            pingTimer.Interval = AppData.GameSetting.TimePing * 1000;
            pingTimer.Start();
        });
    }

    //--------------------------------------------------------
    private void OnMultiClose(object sender, CloseEventArgs e)
    {
        ThreadUtil.ForceRunMainThread(StopPing);
    }

    //--------------------------------------------------------
    public void OnMultiMessage(object sender, MessageEventArgs args)
    {
    
        // Parsing runs on the socket's callback thread; only the Time.time read and the
        // flag-driven follow-up are sent to the main thread.
        var msg = MessagePackage.Deserialize(args.RawData);

        if (msg != null)
        {
            ThreadUtil.ForceRunMainThread(() =>
            {
                lastReceivedPong = Time.time;
            });
            if (msg.Type == MessagePackage.MessageCode.PING || msg.Type == MessagePackage.MessageCode.PONG)
            {
                ThreadUtil.ForceRunMainThread(() =>
                {
                    // isActiveStop is never cleared here, so once set, every later PING or PONG
                    // calls ActiveStopSentMsg again.
                    if (isActiveStop)
                    {
                        ActiveStopSentMsg();
                    }
                });
            }
        }
        
    }

    //---------------------------------------------------------
    private void OnApplicationPause(bool pauseStatus)
    {
        // Pausing sends MINIMIZE and halts periodic pings. Resuming pings at once, then restarts
        // the timer; the per-frame timeout check keeps running either way.
        if (pauseStatus)
        {
            Minimize();
            if (pingTimer != null)
                pingTimer.Stop();
        }
        else
        {
            Ping();
            if (pingTimer != null)
                pingTimer.Start();
        }
    }

    /// <summary>
    /// Editor-invokable helpers that simulate a pause or resume for this component and, when
    /// present, the battle.
    /// </summary>
    [Show]
    public void AppPauseTrue()
    {
        OnApplicationPause(true);
        if (Ref.Battle() != null)
            Ref.Battle().OnApplicationPause(true);
    }

    [Show]
    public void AppPauseFalse()
    {
        OnApplicationPause(false);
        if (Ref.Battle() != null)
            Ref.Battle().OnApplicationPause(false);
    }

    [Show]
    public void CheatGhostConnection()
    {
        isActiveStop = true;
    }
    
    [Show]
    public void CheatLostSysrou()
    {
        MultiManager._Instance.canSynrou = !MultiManager._Instance.canSynrou;
    }

    public void ActiveStopSentMsg()
    {
        // Blocks gated sends for 10.1 seconds, then re-enables sending and asks MultiManager to
        // disconnect with false.
        service.isAllowSentMsg = false;
        Run.After(10.1f, () =>
        {
            service.isAllowSentMsg = true;
            MultiManager._Instance.Disconnect(false);
        });
    }
}
