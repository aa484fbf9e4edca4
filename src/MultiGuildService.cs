using System;
using System.Collections.Generic;
using UnityEngine;
using WebSocketSharp;
using Guildprotobuf;
using BriteLix;

public class MultiGuildService : Singleton<MultiGuildService>
{
	GuildService guildService = SF.Get<GuildService>();
	private WebSocket mMultiWS;
	public float lastReceivedPong = 0f;
	public bool isShowLog = false;

	public float TimeOut = 10f;
	public float TimeReconect = 1f;
	public int numReconect = 3;
	public bool IsNeedReconect = true;

	Run runPing = null;

	List<ComandMessage> listClientSendComand = new List<ComandMessage>();
	List<PingStatus> listPingStatus = new List<PingStatus>();
	List<GuildChatRoomMessage> waitingListHistory = new List<GuildChatRoomMessage>();

	public string guildId = null;
	public uint serverOrder = 0;
	public ulong clientOrder = 1;

	public Action<WebSocketSharp.ErrorEventArgs> OnAppErrorCallBack = null;
	public Action<GuildChatRoomMessage> onReceiveMessage;
	private Action<List<GuildChatRoomMessage>> _onReceiveMessageHistory;
	public Action<List<GuildChatRoomMessage>> onReceiveMessageHistory
	{
		get
		{
			return _onReceiveMessageHistory;
		}
		set
		{
			_onReceiveMessageHistory = value;
			if (_onReceiveMessageHistory != null && waitingListHistory.Count > 0)
			{
				_onReceiveMessageHistory(waitingListHistory);
			}
		}
	}

	public Action<GuildNotifyMessage> onReceiveNotifyMessage;
	public Action<GuildModifyChatMessage> onReceiveModifyChatMessage;
	public Action<GuildNotifyBattleMessage> onReceiveGuildNotifyBattleMessage;


	public bool _IsInBattle = false;

	public void Init () {

	}
	
	public static new MultiGuildService _Instance
	{
		get
		{
			return (MultiGuildService)Singleton<MultiGuildService>.mInstance;
		}
		set
		{
			Singleton<MultiGuildService>.mInstance = value;
		}
	}
	public AppData.UserInfo Me
	{
		get
		{
			return CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
		}
	}
	public bool IsInBattle
	{
		get
		{
			return _IsInBattle;
		}
		set
		{
			_IsInBattle = value;
			if (!_IsInBattle 
				&& !AppData.GameSetting.IsChatInBattle()
				&& onReceiveMessageHistory != null)
			{
				onReceiveMessageHistory(waitingListHistory);
			}
			if (!_IsInBattle 
				&& !AppData.GameSetting.IsNotifyInBattle()
				&& _IsHaveNotifyInBattle)
			{
				_IsHaveNotifyInBattle = false;
				guildService.ReUpdateGuildInfo(true, UpdateGuildDataCacheType.UPDATE_ALL, () =>
				{
					guildService.CheckBadgeRequest();
				});

			}
		}
	}

	public void poccessChatMessage(GuildChatRoomMessage chatRoomMessage)
	{
		if (!AppData.GameSetting.IsChatInBattle())
		{

			if (onReceiveMessage != null && !IsInBattle)
			{
				onReceiveMessage(chatRoomMessage);
			}
		}
		else
		{
			if (onReceiveMessage != null )
			{
				
				onReceiveMessage(chatRoomMessage);
			}
		}
	}

	public void poccessHistoryChatMessage()
	{
		if (!AppData.GameSetting.IsChatInBattle())
		{

			if (onReceiveMessageHistory != null && !IsInBattle)
			{
				onReceiveMessageHistory(waitingListHistory);
			}
		}
		else
		{
			if (onReceiveMessageHistory != null)
			{
				onReceiveMessageHistory(waitingListHistory);
			}
		}
	}

	public bool _IsHaveNotifyInBattle = false;
	public void poccessNotifyMessage(GuildNotifyMessage guildNotifyMessage)
	{
		if (!AppData.GameSetting.IsNotifyInBattle() && IsInBattle) {
			_IsHaveNotifyInBattle = true;
		}else {

			if (onReceiveNotifyMessage != null)
			{

				onReceiveNotifyMessage(guildNotifyMessage);
			}
		}
	}

	public bool IsOpen
	{
		get
		{
			return mMultiWS != null && mMultiWS.ReadyState == WebSocketState.Open;
		}
	}

	public bool IsOpenOrConnecting
	{
		get
		{
			return mMultiWS != null 
				&& (mMultiWS.ReadyState == WebSocketState.Open || mMultiWS.ReadyState == WebSocketState.Connecting);
		}
	}

	public void CheckGuildAndConnect(bool isAsync = false)
	{
		if (IsOpenOrConnecting)
		{
			return;
		}
		if(!Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE))
		{
			return;
		}
		if (guildId != null)
		{
			Connect(isAsync);
		}
	}

	public void updateNewGuildId(AppData.UserGuild userGuild, bool isAsync = false)
	{
		guildId = null;
		if (userGuild != null && userGuild.GuildId != null)
		{
			guildId = userGuild.GuildId;
		}
	}

	public void updateGuildInfo(AppData.UserGuild userGuild, bool isAsync = false)
	{
		if (userGuild != null && userGuild.GuildId != null)
		{
			if (userGuild.GuildId != guildId)
			{
				serverOrder = 0;
				waitingListHistory.Clear();
				guildId = userGuild.GuildId;
				if (IsOpenOrConnecting )
				{
					CloseConnection();
				}
				else
				{
					Connect(isAsync);
				}
			}
			else
			{
				if (!IsOpenOrConnecting)
				{
					serverOrder = 0;
					waitingListHistory.Clear();
					Connect(isAsync);
				}
			}
		}
		else
		{
			guildId = null;
			serverOrder = 0;
			waitingListHistory.Clear();
			if (IsOpenOrConnecting)
			{
				CloseConnection(false);
			}
		}
	}

	public void leftGuild()
	{
		guildId = null;
		CloseConnection(false);
	}

	public void SendMessage(GuildChatRoomMessage message, Action<byte[]> onComplete = null, Action<Error> _onErrorGUI = null)
	{
		if (message.ClientOrder == 0)
		{
			message.ClientOrder = clientOrder++;
		}

		SendMessage(MessagePackage.MessageCode.GUILD_CHAT_ROOM, GuildChatRoomMessage.SerializeToBytes(message),
			1, (int) message.ClientOrder, onComplete, _onErrorGUI);
	}

	public void SendGuildApiRequestMessage(string apiURL, string body, Action<byte[]> onComplete, Action<Error> _onErrorGUI = null)
	{
		GuildApiRequestMessage message = new GuildApiRequestMessage();
		message.ClientOrder = (uint)clientOrder++;
		message.ApiRoute = apiURL;
		message.Param = body;

		SendMessage(MessagePackage.MessageCode.GUILD_API_REQUEST_MESSAGE, GuildApiRequestMessage.SerializeToBytes(message),
			1, (int)message.ClientOrder, onComplete, _onErrorGUI);
	}

	public bool isReadyToSend()
	{
		if (!IsOpen)
		{
			return false;
		}
		foreach (var item in listClientSendComand)
		{
			if (item.isError && item.isDone && Time.time - item.timeDone < 10f)
			{

				return false;
			}
		}
		return IsOpen;
	}

	public WebSocketNetworkStatus getWebSocketNetworkStatus()
	{
		if (!IsOpen)
		{
			return IsOpenOrConnecting ? WebSocketNetworkStatus.Conecting : WebSocketNetworkStatus.Close;
		}
			
		float timePingDate = 0;
		int numberDone = 0;
		foreach (var item in listPingStatus)
		{
			float _tempTimePing = (item.timeDone - item.timeSending) * 1000;
			if (item.isLost || (item.isDone && _tempTimePing > 250))
			{
				return WebSocketNetworkStatus.OpenStrong1;
			}

			if (item.isDone)
			{
				numberDone ++;
				timePingDate = timePingDate + _tempTimePing;
			}
		}
		if (numberDone > 0)
		{
			timePingDate = timePingDate/numberDone;
			if (timePingDate < 50)
			{
				return WebSocketNetworkStatus.OpenStrong5;
			}
			if (timePingDate < 100)
			{
				return WebSocketNetworkStatus.OpenStrong4;
			}
			if (timePingDate < 150)
			{
				return WebSocketNetworkStatus.OpenStrong3;
			}
			if (timePingDate < 200)
			{
				return WebSocketNetworkStatus.OpenStrong2;
			}
			return WebSocketNetworkStatus.OpenStrong1;
		}
		return WebSocketNetworkStatus.OpenStrong1;

	}

	public void Connect(bool isAsync = false)
	{
		if (mMultiWS != null)
		{
			mMultiWS.OnOpen -= this.OnMultiOpen;
			mMultiWS.OnClose -= this.OnMultiClose;
			mMultiWS.OnError -= this.OnMultiError;
			mMultiWS.OnMessage -= this.OnMultiMessage;
			mMultiWS.CloseAsync();
		}
		mMultiWS = null;
		string strURL = SettingHelper.GetMultiGuildWSURL(Me.Nickname);
		mMultiWS = new WebSocket(strURL);

		if (mMultiWS != null)
		{
			mMultiWS.OnOpen += this.OnMultiOpen;
			mMultiWS.OnClose += this.OnMultiClose;
			mMultiWS.OnError += this.OnMultiError;
			mMultiWS.OnMessage += this.OnMultiMessage;
			if (isAsync)
			{
				mMultiWS.ConnectAsync();
			}
			else
			{
				mMultiWS.Connect();
			}
		}
		if (runPing != null)
		{
			runPing.Abort();
		}
		runPing = Run.After(TimeOut, () => {
			CloseConnection();
		});
	}

	public void OnMultiOpen(object sender, EventArgs e)
	{
		ThreadUtil.ForceRunMainThread(() =>
		{
			if (runPing != null)
			{
				runPing.Abort();
			}
			lastReceivedPong = Time.time;
			IsNeedReconect = true;
			TimeReconect = 1;
			numReconect = 3;
			Debug.Log("WS is Openned");
			GuildJoinRoomMessage message = new GuildJoinRoomMessage();
			message.GuildId = guildId;
			message.Order = serverOrder;
			Dictionary<string,string> header = HeaderHelper.AfterLogin();

			message.Appversion = header["x-appversion"];
			message.Devicetype = header["x-devicetype"];
			message.Appid = header["x-appid"];
			message.Useragent = header["User-Agent"];
			message.Session = header ["x-session"];
			message.Token = HeaderHelper.Token;

			byte[] bSend = GuildJoinRoomMessage.SerializeToBytes(message);
			SendMessage(MessagePackage.MessageCode.GUILD_JOIN_ROOM, bSend);
			runPing = Run.After(TimeOut, () => {
				CloseConnection();
			});
			
		});
	}

	public void OnMultiClose(object sender, WebSocketSharp.CloseEventArgs args)
	{
		ThreadUtil.ForceRunMainThread(() =>
		{
			Debug.LogWarning("WS is Closed");
			if (runPing != null)
			{
				runPing.Abort();
			}
			if (IsNeedReconect && guildId != null && Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE))
			{
				runPing = Run.After(TimeReconect, () => {
					numReconect --;
					if (TimeReconect == 10)
					{
						TimeReconect = 1;
					}
					if (numReconect == 0)
					{
						TimeReconect = 10;
						numReconect = 3;
					}
					Connect(isAsync :true);
				});
			}
			IsNeedReconect = true;
		});
	}

	public void OnMultiError(object sender, WebSocketSharp.ErrorEventArgs args)
	{
		ThreadUtil.ForceRunMainThread(() =>
		{
			Debug.LogWarning("WS's Errors" + args.Message);
			if (OnAppErrorCallBack != null)
			{
				OnAppErrorCallBack(args);
			}
		});
	}

	public void OnMultiMessage(object sender, MessageEventArgs args)
	{
		if (args.IsBinary)
		{
			ProcessBinaryMessage(args.RawData);
		}
	}

	private bool isDulicateMessage(GuildChatRoomMessage guildChatRoomMessage)
	{
		foreach (var item in waitingListHistory	)
		{
			if (item.ClientOrder == guildChatRoomMessage.ClientOrder &&
				item.ServerOrder == guildChatRoomMessage.ServerOrder &&
				item.UserId == guildChatRoomMessage.UserId && 
				item.Content == guildChatRoomMessage.Content )
			{
				return true;
			}
		}
		return false;
	}

	private void ProcessBinaryMessage(byte[] rawData)
	{
		MessagePackage pack = MessagePackage.Deserialize(rawData);
		if (pack != null)
		{
			ThreadUtil.ForceRunMainThread(() =>
			{
				lastReceivedPong = Time.time;

				switch (pack.Type)
				{
					case MessagePackage.MessageCode.GUILD_PING:
						if (listPingStatus.Count > 0)
						{
							listPingStatus[listPingStatus.Count - 1].messageCompele();
						}
						break;
					case MessagePackage.MessageCode.GUILD_ACCEPT_ROOM:
						GuildAcceptJoinRoomMessage guildAcceptJoinRoomMessage;
						guildAcceptJoinRoomMessage = GuildAcceptJoinRoomMessage.Deserialize(pack.Message);
						if (guildAcceptJoinRoomMessage.UserId != Me.Id)
						{
							return;
						}

						if (runPing != null)
						{
							runPing.Abort();
						}
						runPing = Run.Every(AppData.GameSetting.TimePing, AppData.GameSetting.TimePing, () => {
							if (lastReceivedPong + TimeOut < Time.time)
							{
								CloseConnection();
							}
							else
							{
								SendMessage(MessagePackage.MessageCode.GUILD_PING, new byte[]{});

								if (listPingStatus.Count > 0 && !listPingStatus[listPingStatus.Count -1].isDone)
								{
									listPingStatus[listPingStatus.Count -1].isLost = true;
								}
								listPingStatus.Add(new PingStatus());
								if (listPingStatus.Count > 4)
								{
									listPingStatus.RemoveAt(0);
								}
								
							}
						});
						guildService.ReUpdateGuildInfo(true, UpdateGuildDataCacheType.UPDATE_ALL, () =>
						{
							guildService.CheckBadgeRequest();
						});
						onReceiveNotifyMessage = guildService.OnListenAction;
						break;
					case MessagePackage.MessageCode.GUILD_CHAT_ROOM:
						GuildChatRoomMessage guildChatRoomMessage = GuildChatRoomMessage.Deserialize(pack.Message);
						if (serverOrder < guildChatRoomMessage.ServerOrder)
						{
							serverOrder = (uint)guildChatRoomMessage.ServerOrder;
						}

						if (guildChatRoomMessage.UserId == Me.Id)
						{
							foreach (var item in listClientSendComand)
							{
								if (item.clientOrder == (int)guildChatRoomMessage.ClientOrder && !item.isDone)
								{
									if (item.onComplete != null)
									{
										item.onComplete(pack.Message);
									}
									item.messageCompele();

									//add history
									poccessChatMessage(guildChatRoomMessage);
									waitingListHistory.Add(guildChatRoomMessage);
									return;
								}
							}
						}
						//add history
						poccessChatMessage(guildChatRoomMessage);
						waitingListHistory.Add(guildChatRoomMessage);
						break;
					case MessagePackage.MessageCode.GUILD_CHAT_HISTORY:
						GuildChatHistoryMessage guildChatHistoryMessage = GuildChatHistoryMessage.Deserialize(pack.Message);

						foreach (var item in guildChatHistoryMessage.History)
						{
							if (item.ServerOrder > serverOrder && !isDulicateMessage(item))
							{
								waitingListHistory.Add(item);
							}
						}
						
						foreach (var item in guildChatHistoryMessage.History)
						{
							if (serverOrder < item.ServerOrder)
							{
								serverOrder = (uint)item.ServerOrder;
							}
							if (clientOrder <= item.ClientOrder)
							{
								clientOrder = item.ClientOrder + 1;
							}
							
						}
						poccessHistoryChatMessage();

						break;
					case MessagePackage.MessageCode.GUILD_ERROR:
						GuildErrorMessage guildErrorMessage = GuildErrorMessage.Deserialize(pack.Message);
						break;
					case MessagePackage.MessageCode.GUILD_NOTIFY_MESSAGE:
						GuildNotifyMessage guildNotifyMessage = GuildNotifyMessage.Deserialize(pack.Message);
						poccessNotifyMessage(guildNotifyMessage);
						break;
					case MessagePackage.MessageCode.GUILD_API_RESPONSE_MESSAGE:
						GuildApiResponseMessage guildApiResponseMessage = GuildApiResponseMessage.Deserialize(pack.Message);
						foreach (var item in listClientSendComand)
						{
							if (item.clientOrder == (int)guildApiResponseMessage.ClientOrder && !item.isDone)
							{
								if (item.onComplete != null)
								{
									item.onComplete(pack.Message);
								}
								item.messageCompele();
								break;
							}
						}
						break;
					case MessagePackage.MessageCode.GUILD_MODIFY_CHAT:
						GuildModifyChatMessage guildModifyChatMessage = GuildModifyChatMessage.Deserialize(pack.Message);

						foreach (var item in waitingListHistory)
						{
							if (item.ServerOrder == guildModifyChatMessage.ServerOrder && item.UserId == guildModifyChatMessage.UserId)
							{
								item.Content = guildModifyChatMessage.Content;
								item.IsHide = guildModifyChatMessage.IsHide;
								break;
							}
						}
						if (onReceiveModifyChatMessage != null)
						{
							onReceiveModifyChatMessage(guildModifyChatMessage);
						}
						break;

					case MessagePackage.MessageCode.GUILD_NOTIFY_BATTLE:
						GuildNotifyBattleMessage guildNotifyBattleMessage = GuildNotifyBattleMessage.Deserialize(pack.Message);

						if (onReceiveGuildNotifyBattleMessage != null)
						{
							onReceiveGuildNotifyBattleMessage(guildNotifyBattleMessage);
						}
						break;
					default:
						break;
				}

			});
		}
	}

	public void Send(byte[] data)
	{
		if (IsOpen)
		{
			mMultiWS.SendAsync(data, null);
		}
	}

	private void SendMessage(MessagePackage.MessageCode type, byte[] byteArr, int version = 1, int clientOrderIndex = -1, Action<byte[]> _onComplete = null, Action<Error> _onErrorGUI = null)
	{
		MessagePackage msg = new MessagePackage();
		msg.Type = type;
		msg.Message = byteArr;
		msg.Version = version;

		if (clientOrderIndex != -1)
		{
			ComandMessage newOrderMessage = new ComandMessage(clientOrderIndex, _onComplete, () => {
				Send(MessagePackage.SerializeToBytes(msg));
			}, _onErrorGUI);
			listClientSendComand.Add(newOrderMessage);
		}

		Send (MessagePackage.SerializeToBytes(msg));
	}

	public void CloseConnection(bool needReconnect = true)
	{
		IsNeedReconect = needReconnect;
		if(mMultiWS != null && IsOpenOrConnecting)
		{
			mMultiWS.CloseAsync();
			onReceiveNotifyMessage = null;
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			CloseConnection(false);
		}
		else
		{
			if(!Application.loadedLevelName.Equals(RealSceneDefine.RESET_GAME))
			{
				CheckGuildAndConnect(true);
			}
		}
	}
	#if LOGGER
	[ContextMenu("AA")]
	public void Test ()
	{
		float timeTemp = Time.time;
		var api = new APIGetMyGuild();
		api.OnComplete = (Dictionary<string, object> body) => {
			Logger.LogFormat(null, "http request receive Size time {0} ", (Time.time - timeTemp) * 1000);
		};
		api.Body = new Dictionary<string, object>{};
		api.Request();
	}
	#endif

	public class ComandMessage
	{
		public int clientOrder;
		public float timeSending;
		public float timeDone;
		public bool isDone = false;
		public bool isCompele = false;
		public bool isError = false;
		public Action<byte[]> onComplete = null;
		public Action<Error> onErrorGUI = null;
		const int MAX_RETRY = 0;
		int countRetry = 0;
		public float TimeOut = 10f;

		public ComandMessage(int _clientOrder, Action<byte[]> _onComplete = null, Action _onTimeOut = null, Action<Error> _onErrorGUI = null)
		{
			onComplete = null;
			timeSending = Time.time;
			timeDone = timeSending;
			clientOrder = _clientOrder;
			onComplete = _onComplete;
			onErrorGUI = _onErrorGUI;

			if (_onTimeOut != null)
			{
				retry(_onTimeOut);
			}
		}

		public void retry (Action _onTimeOut)
		{
			Run.After(TimeOut, () => {
				if (!isDone)
				{
					countRetry++;
					if (countRetry <= MAX_RETRY)
					{
						_onTimeOut();
						retry(_onTimeOut);
					}
					else
					{
						isDone = true;
						isError = true;
						timeDone = Time.time;
						if (onErrorGUI != null)
						{
							onErrorGUI(MultiGuildService._Instance.IsOpen ? Error.TIME_OUT : Error.CONNECTION);
						}
					}

				}
			});
		}

		public void messageCompele()
		{
			isCompele = true;
			isDone = true;
			timeDone = Time.time;
		}
	}

	public class PingStatus
	{
		public float timeSending;
		public float timeDone;
		public bool isDone = false;
		public bool isLost = false;

		public PingStatus()
		{
			timeSending = Time.time;
			timeDone = Time.time;
			isDone = false;
			isLost = false;
		}

		public void messageCompele()
		{
			timeDone = Time.time;
			isDone = true;
		}
	}
}
