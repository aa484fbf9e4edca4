/*
 * Wraps one WebSocketSharp connection that receives binary Noti5 messages and hands their decoded
 * contents to public callbacks. Connect builds the socket and attaches the four event handlers;
 * once it opens, a Worker sends PING messages until the close handler stops it. Incoming binary
 * frames are decoded in two layers: the outer Noti5MessageClient selects the kind of message, and
 * EVENT payloads carry a MondraMsg whose Type picks GoodJob or RentalRelease decoding. Open,
 * close, error and event callbacks go through ThreadUtil.ForceRunMainThread, while the
 * token-invalid callback runs on the thread that delivered the message.
 */
using UnityEngine;
using BriteLix;
using System;
using Com.Lanbeto.Noti5.Protobuf;

public class InfoWSService : IService
{
    WebSocketSharp.WebSocket mMultiWS;
    public Action<InfoWSResult> OnGoodJobWSCallBack;
    public Action<InfoWSResult> OnRentalReleaseWSCallBack;
    public Action OnTokenInvalidCallBack;
    public Action<WebSocketSharp.ErrorEventArgs> OnAppErrorCallBack;
    public Action OnWebsocketClose;
    const string Title = "[InfoWS]";
    /// <summary>
    /// Set in OnMultiOpen and stopped in OnMultiClose.
    /// </summary>
    public Worker ping;

    /// <summary>
    /// Only the field matching the decoded message type is set; the other stays null.
    /// </summary>
    public class InfoWSResult
    {
        public GoodJob goodJobInfoWSResult;
        public RentalRelease rentalReleaseResult;
    }

    public InfoWSService()
    {
        Init();
    }

    public void Init()
    {
    }

    /// <summary>
    /// Each call replaces mMultiWS with a new socket; the handlers are attached before Connect so
    /// no event raised during the connect goes unhandled.
    /// </summary>
    public void Connect(string url)
    {
        mMultiWS = new WebSocketSharp.WebSocket(url);
        if(mMultiWS != null)
        {
            mMultiWS.OnOpen += OnMultiOpen;
            mMultiWS.OnClose += OnMultiClose;
            mMultiWS.OnError += OnMultiError;
            mMultiWS.OnMessage += OnMultiMessage;
        }
        mMultiWS.Connect();
    }

    public bool isConnect()
    {
        // False before the first Connect and in any state other than Open, such as while
        // connecting or after closing.
        return mMultiWS == null ? false : mMultiWS.ReadyState == WebSocketSharp.WebSocketState.Open;
    }

    public void OnMultiOpen(object sender, EventArgs e)
    {
        ThreadUtil.ForceRunMainThread(() =>
        {
            Debug.Log(string.Format("{0} is openned", Title));
            // The empty PING is wrapped by SendMessage; the worker is kept in ping so the close
            // handler can stop it.
            ping = Worker.Do(() =>
            {
                SendMessage(Noti5MsgType.PING, new byte[] { });
            }, null, 0, true, 5000);
        });
    }

    public void OnMultiClose(object sender, WebSocketSharp.CloseEventArgs args)
    {
        ThreadUtil.ForceRunMainThread(() =>
        {
            if(OnWebsocketClose != null)
            {
                OnWebsocketClose();
            }
            Logger.Log(string.Format("{0} is closed", Title));
            if(ping != null)
                ping.RequestStop();
        });
    }

    public void OnMultiError(object sender, WebSocketSharp.ErrorEventArgs args)
    {
        ThreadUtil.ForceRunMainThread(() =>
        {
            Logger.Log(string.Format("{0} errors {1}", Title, args.Message));
            if(OnAppErrorCallBack != null)
                OnAppErrorCallBack(args);
        });
    }

    public void CloseConnection()
    {
        if(mMultiWS != null)
            mMultiWS.Close();
    }

    /// <summary>
    /// Text frames are logged and otherwise dropped; only binary frames are decoded.
    /// </summary>
    public void OnMultiMessage(object sender, WebSocketSharp.MessageEventArgs args)
    {
        Logger.Log(string.Format("{0} received message", Title));
        if(args.IsBinary)
        {
            ProcessBinaryMessage(args.RawData);
        }
    }

    /// <summary>
    /// Runs on the thread that raised OnMessage. When Deserialize returns null the frame is
    /// dropped, and unknown message types are only logged.
    /// </summary>
    private void ProcessBinaryMessage(byte[] rawData)
    {
        Noti5MessageClient message = Noti5MessageClient.Deserialize(rawData);
        if(message != null)
        {
            switch(message.MsgType)
            {
                case Noti5MsgType.EVENT:
                ProcessMessage(message.Msg);
                break;

                case Noti5MsgType.CONNECT_SUCCESS:
                Logger.Log(string.Format("{0} connected successfully", Title));
                break;

                case Noti5MsgType.TOKEN_INVALID:
                Logger.Log(string.Format("{0} token is invalid!", Title));
                if(OnTokenInvalidCallBack != null)
                    OnTokenInvalidCallBack();
                break;

                default:
                Logger.Log(string.Format("{0} Noti5MessageClient type: {1}", Title, message.MsgType));
                break;
            }
        }
    }

    /// <summary>
    /// The MondraMsg envelope is decoded here on the receiving thread, while the inner payload
    /// decoding and the callback run on the main thread.
    /// </summary>
    private void ProcessMessage(byte[] rawData)
    {
        MondraMsg pack = MondraMsg.Deserialize(rawData);
        if(pack != null)
        {
            ThreadUtil.ForceRunMainThread(() =>
            {
                InfoWSResult result = new InfoWSResult();
                switch(pack.Type)
                {
                    case MondraMsgType.GOODJOB:
                    Logger.Log(string.Format("{0} GOODJOB", Title));
                    GoodJob goodJob = GoodJob.Deserialize(pack.Data);
                    result.goodJobInfoWSResult = goodJob;

                    if(OnGoodJobWSCallBack != null)
                    {
                        OnGoodJobWSCallBack(result);
                    }
                    break;
                    case MondraMsgType.RENTAL_RELEASE:
                    Logger.Log(string.Format("{0} RENTAL_RELEASE", Title));
                    RentalRelease rentalRelease = RentalRelease.Deserialize(pack.Data);
                    result.rentalReleaseResult = rentalRelease;
                    if(OnRentalReleaseWSCallBack != null)
                    {
                        OnRentalReleaseWSCallBack(result);
                    }
                    break;
                    default:
                    Logger.Log(string.Format("{0} MondraMsg Type: {1}", Title, pack.Type));
                    break;
                }
            });
        }
    }

    private void SendMessage(Noti5MsgType type, byte[] byteArr)
    {
        Noti5MessageClient m = new Noti5MessageClient();
        m.MsgType = type;
        m.Msg = byteArr;
        Send(Noti5MessageClient.SerializeToBytes(m));
    }

    /// <summary>
    /// Requires Connect to have created mMultiWS; no completion callback is passed to SendAsync.
    /// </summary>
    public void Send(byte[] data)
    {
        mMultiWS.SendAsync(data, null);
    }
}
