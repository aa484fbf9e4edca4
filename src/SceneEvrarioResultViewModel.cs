/*
 * Drives the end-of-battle result screen: it lists each team's monsters, shows win or lose text,
 * and animates the player's gold rising by the reward. PassParams receives the battle and a map
 * from owned monsters to player ids, then either shows a leave dialog when no room message exists
 * or builds the screen through Show. Show starts a win or lose coroutine, and the clicked flag
 * lets only the first one past its delay run the text, effect and count-up tween. Good-job votes
 * are cached by id and sent by the leave, back and next handlers.
 */
using AppData;
using Battle;
using Foundation.Databinding.Model;
using UnityEngine;
using System.Collections.Generic;
using static DataTable;
using Gameprotobuf;
using System.Collections;

public class SceneEvrarioResultViewModel : SceneContext
{
	public GameObject textWin;
	public GameObject textLose;
	public Transform vsRoot;
	/// <summary>
	/// Set by whichever result coroutine gets past its delay first, so the result sequence starts
	/// at most once.
	/// </summary>
	private bool clicked = false;
	public AttachSound soundWin;
	public AttachSound soundLose;
	public AttachSound soundEvraRio;
	public ObservableCollection<PvPData.PvPSlot> teamA = new ObservableCollection<PvPData.PvPSlot>();
	public ObservableCollection<PvPData.PvPSlot> teamB = new ObservableCollection<PvPData.PvPSlot>();
    private Dictionary<AppData.UserMonster, string> monsters = new Dictionary<AppData.UserMonster, string>();
	private string _title;
	private string _rewardWP;
	private string _myWP;
	private bool _isWin;
	private long tempWp;
	private long tempRewardWp;
	private Dictionary<string, bool> dictGoodjobCache = new Dictionary<string, bool>();
    private Battle.Battle model;

	public SceneEvrarioResultViewModel() {
	}

	public string Title
	{
		get
		{
			return _title;
		}
		set
		{
			_title = value;
			NotifyProperty("Title", _title);
		}
	}

	public string RewardWP
	{
		get
		{
			return _rewardWP;
		}
		set
		{
			_rewardWP = value;
			NotifyProperty("RewardWP", _rewardWP);
		}
	}

	public string MyWP
	{
		get
		{
			return _myWP;
		}
		set
		{
			_myWP = value;
			NotifyProperty("MyWP", _myWP);
		}
	}

	public bool IsWin
	{
		get
		{
			return _isWin;
		}
		set
		{
			_isWin = value;
			NotifyProperty("IsWin", _isWin);
		}
	}

	public void RegistVoteGoodjob(string id, bool value)
	{
		// A repeated id overwrites the earlier choice, so only the last vote per id is sent.
		if (dictGoodjobCache.ContainsKey(id))
		{
			dictGoodjobCache[id] = value;

		}
		else
		{
			dictGoodjobCache.Add(id, value);
		}
	}

	public void SendVoteGoodjob()
	{
		foreach (var item in dictGoodjobCache)
		{
			GoodJobService.Vote(item.Key, item.Value, OnGoodjobComplete, OnGoodjobError, CallbackFunc);
		}
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.NONE;
		}
	}

	public override List<ContextEnum> HideModules()
	{
		return new List<ContextEnum>
		{
			ContextEnum.MODULE_HEADER,
			ContextEnum.MODULE_FOOTER
		};
	}

	public override void PassParams(params object[] args)
	{
        if (args != null && args.Length > 0)
        {
            teamA.Clear();
            teamB.Clear();
            model = args[0] as Battle.Battle;
            monsters = args[1] as Dictionary<AppData.UserMonster, string>;
            
            //ルーム情報が存在しない場合、相手が降参した情報を表示させる
            if(MultiManager._Instance.CurRoomMsg == null)
            {
                SceneManager.Instance.ShowMessageDialog(
                    GameDefine.ALL_OPPONENT_LEAVE_TITLE,
                    GameDefine.ALL_OPPONENT_LEAVE_MSG,
                    OnLeaveCallback);
                // Returning here skips HideAllDialog below, so the leave dialog just shown stays
                // open.
                return;
            }
            else
            {
                Show();
            }
        }
        // Also runs when args is null or empty, in which case nothing else happens.
        SceneManager.Instance.HideAllDialog();
	}



    public void Show(){
		// Show calls the base BeforeShow itself and clears both team lists again, so repeated
		// calls do not duplicate slots.
		base.BeforeShow();
		teamA.Clear();
		teamB.Clear();
        List<string> registed = new List<string>();
        foreach (KeyValuePair<AppData.UserMonster, string> pair in monsters)
        {
			foreach (Battle.Player master in model.Players)
            {
                PlayerDto playerDto = master.Dto;
                if (playerDto.Id == pair.Value)
                {
					// Loads the characters of the owner's team; PlayerTeam is cast straight to
					// TeamEnum, which relies on the two enums sharing numeric values.
					List<Battle.Character> characters = model.Characters((TeamEnum)GetBattleTeam(playerDto.Team));
					bool win = false;
					foreach(Character character in characters){
						// The flag is true when the monster's id is among that team's characters,
						// matched by user monster id.
						if(character.userMonster.Id == pair.Key.Id){
							win = true;
							break;
						}
					}

                    bool joinPlayer = false;
                    // Only the first monster listed for each player gets joinPlayer true; later
                    // monsters of the same player get false.
                    if (!registed.Contains(playerDto.Id))
                    {
                        registed.Add(playerDto.Id);
                        joinPlayer = true;
                    }
                        
                    if (playerDto.Team == PlayerTeam.TeamA)
                    {
						teamA.Add(new PvPData.PvPSlot(playerDto, pair.Key.Id, joinPlayer, win));
                    }
                    else
                    {
						teamB.Add(new PvPData.PvPSlot(playerDto, pair.Key.Id, joinPlayer, win));
                    }
                }
            }
        }

        if (model.lstDropReward != null && model.lstDropReward.Count > 0)
        {
            // Only the first drop reward's quantity is used; with no rewards, tempRewardWp keeps
            // its previous value (zero on first use) and RewardWP is left unchanged.
            tempRewardWp = model.lstDropReward[0].Num;
            RewardWP = string.Format("{0:0,0}", tempRewardWp);
        }

        Gameprotobuf.PlayerTeam curTeam = GetPlayerTeam((Battle.TeamEnum)GetMe(model).team);
        // The team holding the current turn when the battle ended is treated as the winner, via
        // GetWinTeam.
        if (curTeam == GetWinTeam(model))
        {
            StartCoroutine(ShowWinResult());
        }
        else
        {
            StartCoroutine(ShowLoseResult());
        }

        UserInfoService userInfoService = SF.Get<UserInfoService>();
        // Shows the gold from before the reward so the tween can count up to the current total:
        // gold 1500 and reward 500 show 1,000, then rise to 1,500.
        tempWp = userInfoService.FindOne().Gold - tempRewardWp;
        MyWP = string.Format("{0:0,0}", tempWp);
        // Only the displayed text is clamped to 0; tempWp itself stays negative and is still the
        // tween's start value.
        if(tempWp < 0)
        {
            MyWP = "0";
        }
	}

	public override void AfterHide()
	{
		base.AfterHide();
		// Stops the count-up sound in case the screen is hidden before the tween completes.
		soundEvraRio.Stop();
	}

	public Battle.TeamEnum GetBattleTeam(Gameprotobuf.PlayerTeam team){
		return (Battle.TeamEnum)team;
	}

	public IEnumerator ShowWinResult()
	{
		yield return new WaitForSeconds(0.25f);
		// Both result coroutines wait 0.25 s, and the first to find clicked false claims it while
		// the other exits.
		if (clicked)
		{
			yield break;
		}

		clicked = true;
		Invoke("ShowWin", 0.25f);
		BroadcastMessage("ShowDieEffect", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(DelayAnim());
	}

	public IEnumerator ShowLoseResult()
	{
		yield return new WaitForSeconds(0.25f);
		if (clicked)
		{
			yield break;
		}

		clicked = true;
		Invoke("ShowLose", 0.25f);
		BroadcastMessage("ShowDieEffect", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(DelayAnim());
	}

	private IEnumerator DelayAnim()
	{
		yield return new WaitForSeconds(0.5f);
        soundEvraRio.Play(true);
		// Tween length is the reward divided by 5000 seconds, so 500 WP takes 0.1 s; each update
		// rewrites MyWP.
		LeanTween.value(gameObject, tempWp, tempWp + tempRewardWp, tempRewardWp / 5000f)
			.setOnUpdate(OnSubtractReward)
			.setOnComplete(OnComplete);
	}

	private void OnSubtractReward(float point)
	{
		// Receives the tween's current float value and formats it with thousands separators, so
		// 1234.6 shows as 1,235.
		MyWP = string.Format("{0:0,0}", point);
	}

	private void OnComplete()
	{
		soundEvraRio.Stop();
		SoundManager._Instance.PlayBgmHome();
	}

	public void ShowWin()
	{
		Invoke("Win", 0f);
	}

	public void ShowLose()
	{
		Invoke("Lose", 0f);
	}

	public void Win()
	{
		textWin.SetActive(true);
		textLose.SetActive(false);
	}

	public void Lose()
	{
		textWin.SetActive(false);
		textLose.SetActive(true);
	}

	public Gameprotobuf.PlayerTeam GetWinTeam(Battle.Battle model)
	{
		return (Gameprotobuf.PlayerTeam)model.curTurn.info.team;
	}

    public Gameprotobuf.PlayerTeam GetPlayerTeam(Battle.TeamEnum teamEnum){
        return (Gameprotobuf.PlayerTeam)teamEnum;
    }

	public Battle.Player GetMe(Battle.Battle model)
	{
		// Returns null when no player is marked IsMine; callers here read .team on the result, so
		// a local player must exist.
		Battle.Player me = null;
		foreach (Battle.Player Player in model.Players)
		{
			if (Player.IsMine)
			{
				me = Player;
				break;
			}
		}

		return me;
	}

	public void ShowDetailResult()
	{
        // Passes the battle and the local team in the order the detail screen's PassParams reads
        // them.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_RESULT_DETAIL, model, GetMe(model).team);
	}

	public void OnLeaveCallback(params object[] args)
	{
		// Pending votes are sent before the room is quit, and the connection is closed afterwards
		// only if it is still open or connecting.
		SendVoteGoodjob();
		MultiManager._Instance.QuitRoom();
		SceneManager.Instance.BlockAllFooter(false);
		SceneManager.Instance.ClearCacheAfterBattle();
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
		if (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpenOrConnecting)
		{
			MultiManager._Instance.Service.CloseConnection();
		}
	}

	public void OnClickBack()
	{
		SendVoteGoodjob();
		MultiManager._Instance.QuitRoom();
		SceneManager.Instance.BlockAllFooter(false);
		SceneManager.Instance.ClearCacheAfterBattle();
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
		if (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpenOrConnecting)
		{
			MultiManager._Instance.Service.CloseConnection();
		}
	}

	public void OnClickNext()
	{
		SendVoteGoodjob();
		MultiManager._Instance.QuitRoom();
		SceneManager.Instance.BlockAllFooter(false);
		SceneManager.Instance.ClearCacheAfterBattle();
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, false, true);
		if (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpenOrConnecting)
		{
			MultiManager._Instance.Service.CloseConnection();
		}
	}


	public void ReturnMypage(params object[] args)
	{
		SceneManager.Instance.BlockAllFooter(false);
		SceneManager.Instance.ClearCacheAfterBattle();
		// Switches the whole real scene to my page without sending votes or quitting the room.
		SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_MYPAGE);
	}

	public override void BeforeHide()
	{
		base.BeforeHide();
	}

	public void OnVoteGoodjob(string id, bool vote)
	{
		GoodJobService.Vote(id, vote, OnGoodjobComplete, OnGoodjobError, CallbackFunc);
	}

	private void CallbackFunc(UserGoodJobService.GoodJobResult g)
	{
		// A null result or missing user info is ignored; otherwise the new good-job count is
		// cached and the common user info is replaced.
		if (g != null && g.userInfoCommon != null)
		{
			int goodJobCount = g.userInfoCommon.GoodJob;
			MultiManager._Instance.CacheGoodjob(g.userInfoCommon.Id, goodJobCount);
			UserInfoCommonService uicSrv = SF.Get<UserInfoCommonService>();
			uicSrv.UpdateUserInfoCommon(g.userInfoCommon);
		}
	}

	public void OnGoodjobComplete(string msg, Dictionary<string, object> dict, bool vote, System.Action<UserGoodJobService.GoodJobResult> r)
	{
		Logger.Log(msg);
		Logger.Log("Vote:" + vote);
	}

	public void OnGoodjobError(string msg, System.Action<UserGoodJobService.GoodJobResult> r)
	{
		Logger.Log(msg);
		Logger.Log(r);
	}
}
