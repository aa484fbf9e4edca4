/*
 * Drives a sliding banner that announces the rooms listed in a guild battle notify message and
 * lets a tap on it switch to the matching scene. Start assigns OnReceiveGuildNotifyBattleMessage
 * as the service handler; each message is stored in lastNotify, and ProcessLastNotify promotes it
 * to currentNotify, hiding and re-showing the banner when the type from GetTypeOfNotify changes.
 * The banner's anchored y is its only visibility state: 85 is hidden, -35 is shown, and anything
 * strictly between counts as in transition, when taps are ignored and new messages stay pending.
 * OnButtonJoinClick reads currentNotify to choose the target scene. ProcessCurrentNotify snaps the
 * banner hidden and replays the pending or current message.
 */
using Foundation.Databinding;
using System;
using Foundation.Databinding.Model;
using UnityEngine;

public class MultiGuildBattleOrEvrarioNotifyViewModel : ModuleContext
{
	/// <summary>
	/// Newest message not yet applied. It becomes null once ProcessLastNotify or a tap promotes it
	/// to currentNotify, or when a null message arrives.
	/// </summary>
	private Guildprotobuf.GuildNotifyBattleMessage lastNotify;

	/// <summary>
	/// Message whose type the banner shows and that OnButtonJoinClick acts on.
	/// </summary>
	private Guildprotobuf.GuildNotifyBattleMessage currentNotify;

	private ModuleFlyChatViewModel flyChat;

	private bool isShowPopUpChoseRule = false;

	private AppData.UserInfo userInfo;

	/// <summary>
	/// Holds the already formatted text; the setter formats, so reading returns the formatted
	/// string, not the value that was assigned.
	/// </summary>
	private string _notifyMessage = string.Empty;

	/// <summary>
	/// The thresholds sit 0.5 inside the shown (-35) and hidden (85) positions. A tween that ends
	/// exactly on either value therefore counts as settled. For example, y = 84.6 is already
	/// hiding, not in transition.
	/// </summary>
	private bool IsInTransition
	{
		get
		{
			return RectTransform.anchoredPosition.y > -34.5f && RectTransform.anchoredPosition.y < 84.5f;
		}
	}
	private bool IsHiding
	{
		get
		{
			return RectTransform.anchoredPosition.y >= 84.5f;
		}
	}
	/// <summary>
	/// Runs a chain of guards, then navigates according to the type of currentNotify and slides the
	/// banner away.
	/// </summary>
	public void OnButtonJoinClick()
	{
		if (IsInTransition)
		{
			return;
		}
		// A tap is ignored unless the current scene's context has SHOW status.
		if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.Context.Status != BaseContext.ContextStatus.SHOW)
		{
			return;
		}
		if (!CanShowAndGoViaNotify())
		{
			return;
		}
		// A banner with nothing to join just slides away.
		if (currentNotify == null || (currentNotify.HostMulti.Count == 0 && currentNotify.HostEvraRio.Count == 0 && currentNotify.HostEvraRioRuleArena.Count == 0 && currentNotify.HostHeroChallenge.Count == 0))
		{
			if (!IsHiding)
			{
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
			return;
		}
		// When either box is full, a dialog replaces the navigation and the chat layer is slid
		// away.
		if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX, null);
			flyChat.ForceHideBySlide();
			return;
		}
		if (SF.Get<UserInfoService>().isSkillBoxFull(0))
		{
			SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_SKILL_BOX, null);
			flyChat.ForceHideBySlide();
			return;
		}
		// The room scene is looked up in either of its two cached variants, so the zoom check
		// below works for both.
		GameObject cache = null;
		SceneRoomViewModel sceneRoomViewModel = null;
		if (SceneManager.Instance.GetCache(ContextEnum.SCENE_ROOM, out cache))
		{
			sceneRoomViewModel = cache.GetComponent<SceneRoomViewModel>();
		}
		else if (SceneManager.Instance.GetCache(ContextEnum.SCENE_ROOM_GSB, out cache))
		{
			sceneRoomViewModel = cache.GetComponent<SceneRoomViewModel>();
		}
		// When a monster detail screen sits over a zoomed-in room, the code backs out first. This
		// handler then runs again from the room's zoom-out callback, so the navigation happens
		// once the room has zoomed out.
		if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_MONSTER_DETAIL && cache && sceneRoomViewModel && sceneRoomViewModel.Status == BaseContext.ContextStatus.ZOOM_IN)
		{
			SceneManager.Instance.SwitchBackState();
			sceneRoomViewModel.OnCompleteFadeZoomOutCallback += OnButtonJoinClick;
			if (!IsHiding)
			{
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
		}
		else
		{
			// Types 3, 2 and 1 each close every dialog first, then reload the target scene if it
			// is already current, or switch to it.
			int typeOfNotify = GetTypeOfNotify(currentNotify);
			if (typeOfNotify == 3)
			{
				if (SceneManager.Instance != null)
				{
					SceneManager.Instance.ForceHideAllDialog();
				}
				// From a room scene the switch keeps the room; from any other scene QuitRoom runs
				// after the switch.
				if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_GUILD_SCORE_BATTLE)
				{
					SceneManager.Instance.CurrentState.Context.Reload();
				}
				else if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ROOM || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ROOM_GSB))
				{
					SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_SCORE_BATTLE);
				}
				else if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_ROOM && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_ROOM_GSB)
				{
					SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_SCORE_BATTLE);
					MultiManager._Instance.QuitRoom();
				}
			}
			else if (typeOfNotify == 2)
			{
				if (SceneManager.Instance != null)
				{
					SceneManager.Instance.ForceHideAllDialog();
				}
				// When the player is in a room listed in the message, the flags passed to the
				// evrario screen depend on which list holds that room and on how many entries each
				// list has.
				if (MultiManager._Instance != null && MultiManager._Instance.CurRoomMsg != null && MultiManager._Instance.CurRoomMsg.Room != null && !string.IsNullOrEmpty(MultiManager._Instance.CurRoomMsg.Room.Id))
				{
					if (currentNotify.HostEvraRio.Contains(MultiManager._Instance.CurRoomMsg.Room.Id))
					{
						// For example, with the current room in HostEvraRio: one entry there
						// passes true; two entries plus one rule arena entry pass (false, true);
						// two entries and no rule arena entry pass false.
						if (currentNotify.HostEvraRio.Count == 1)
						{
							if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_MODE)
							{
								SceneManager.Instance.CurrentState.Context.Reload(true);
							}
							else
							{
								SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, true);
							}
						}
						else if (currentNotify.HostEvraRioRuleArena.Count >= 1 && currentNotify.HostEvraRio.Count > 1)
						{
							if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_MODE)
							{
								SceneManager.Instance.CurrentState.Context.Reload(false, true);
							}
							else
							{
								SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, false, true);
							}
						}
						else if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_MODE)
						{
							SceneManager.Instance.CurrentState.Context.Reload(false);
						}
						else
						{
							SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, false);
						}
					}
					else if (currentNotify.HostEvraRioRuleArena.Contains(MultiManager._Instance.CurRoomMsg.Room.Id))
					{
						// In the rule arena list the flags are swapped: a single entry passes
						// false, and several entries with nothing in HostEvraRio pass true.
						if (currentNotify.HostEvraRioRuleArena.Count == 1)
						{
							if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_MODE)
							{
								SceneManager.Instance.CurrentState.Context.Reload(false);
							}
							else
							{
								SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, false);
							}
						}
						else if (currentNotify.HostEvraRio.Count >= 1 && currentNotify.HostEvraRioRuleArena.Count > 1)
						{
							if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_MODE)
							{
								SceneManager.Instance.CurrentState.Context.Reload(false, true);
							}
							else
							{
								SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, false, true);
							}
						}
						else if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_MODE)
						{
							SceneManager.Instance.CurrentState.Context.Reload(true);
						}
						else
						{
							SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, true);
						}
					}
					else if (currentNotify.HostEvraRio.Count >= 1 && currentNotify.HostEvraRioRuleArena.Count >= 1)
					{
						// The player's room is in neither list, but both lists have entries.
						if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_MODE)
						{
							SceneManager.Instance.CurrentState.Context.Reload(false, true);
						}
						else
						{
							// Only the two branches for a room in neither list hand their flags to
							// SwitchStateCallBack before switching.
							SceneManager.Instance.SwitchStateCallBack(false, true);
							SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, false, true);
						}
					}
					else if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_MODE)
					{
						// Type 2 with the room in neither list and not both lists filled means
						// exactly one list has entries, so the flag is true only when that list is
						// HostEvraRioRuleArena.
						SceneManager.Instance.CurrentState.Context.Reload(currentNotify.HostEvraRioRuleArena.Count > 0 ? true : false);
					}
					else
					{
						SceneManager.Instance.SwitchStateCallBack(currentNotify.HostEvraRioRuleArena.Count > 0 ? true : false);
						SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, currentNotify.HostEvraRioRuleArena.Count > 0 ? true : false);
					}
				}
				else if (currentNotify.HostEvraRio.Count >= 1 && currentNotify.HostEvraRioRuleArena.Count >= 1)
				{
					// With no current room id, both lists filled give (false, true); otherwise the
					// flag follows whether HostEvraRioRuleArena has entries.
					if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_MODE)
					{
						SceneManager.Instance.CurrentState.Context.Reload(false, true);
					}
					else
					{
						SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, false, true);
					}
				}
				else if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_MODE)
				{
					SceneManager.Instance.CurrentState.Context.Reload(currentNotify.HostEvraRioRuleArena.Count > 0 ? true : false);
				}
				else
				{
					SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE, currentNotify.HostEvraRioRuleArena.Count > 0 ? true : false);
				}
				// CurrentState is read after the reload or switch call above, and QuitRoom is
				// skipped while it reads as a room scene.
				if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_ROOM && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_ROOM_GSB)
				{
					MultiManager._Instance.QuitRoom();
				}
			}
			else if (typeOfNotify == 1)
			{
				if (SceneManager.Instance != null)
				{
					SceneManager.Instance.ForceHideAllDialog();
				}
				// From a room scene the callback receives the same argument 0 before switching;
				// from elsewhere QuitRoom follows the switch.
				if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ROOM || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ROOM_GSB))
				{
					SceneManager.Instance.SwitchStateCallBack(0);
					SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI, 0);
				}
				else if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_ROOM && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_ROOM_GSB)
				{
					SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI, 0);
					MultiManager._Instance.QuitRoom();
				}
			}
			else
			{
				// Type 0 with non-empty lists means only the player's own room is listed, so there
				// is nowhere to go and the banner just hides.
				if (!IsHiding)
				{
					LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
				}
				return;
			}
			// After any navigation the chat layer slides away and a pending message becomes
			// current without its own slide-in, while the banner hides.
			flyChat.ForceHideBySlide();
			if (lastNotify != null)
			{
				currentNotify = lastNotify;
				lastNotify = null;
			}
			if (!IsHiding)
			{
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
		}
	}
	/// <summary>
	/// Returns false, and hides the banner, wherever the banner must not appear. In result and
	/// battle scenes it is snapped hidden at once; every other blocking case tweens it away over
	/// 0.2 seconds.
	/// </summary>
	private bool CanShowAndGoViaNotify()
	{
		// The gacha animation blocks the banner both as the current state and as the next one.
		if (SceneManager.Instance != null && SceneManager.Instance.CurrentState != null && (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_BATTLE || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_QUEST_REWARD || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_GOOD_JOB_SINGLE || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_GOOD_JOB_MULTI || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_SELECT_MONSTER || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_RESULT || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_RESULT_DETAIL || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ARENA_RESULT || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ARENA_MAIN_RESULT || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ARENA_DETAIL_RESULT || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ANIMATION_GACHA || SceneManager.Instance.NextState == ContextEnum.SCENE_ANIMATION_GACHA || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_GUILD_SCORE_BATTLE_RESULT || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ARENA_TRAINING_RESULT || SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ARENA_AUTO_JOIN))
		{
			if (!IsHiding)
			{
				// Set directly rather than tweened; x is forced to 0 here, while the tweens keep
				// the current x.
				RectTransform.anchoredPosition = new Vector2(0f, 85f);
			}
			return false;
		}
		if (SceneManager.Instance != null && SceneManager.Instance.IsBlockAllFooter())
		{
			if (!IsHiding)
			{
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
			return false;
		}
		if (SceneManager.Instance == null)
		{
			if (!IsHiding)
			{
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
			return false;
		}
		GameObject cache;
		// A connected monster rental confirm screen, on either the host side or the guest side,
		// blocks the banner.
		if (SceneManager.Instance.GetCache(ContextEnum.SCENE_MONSTER_RENTAL_CONFIRM_HOST, out cache))
		{
			MonsterRentalConfirmHostViewModel hostView = cache.GetComponent<MonsterRentalConfirmHostViewModel>();
			if (hostView.isConnect())
			{
				if (!IsHiding)
				{
					LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
				}
				return false;
			}
		}
		if (SceneManager.Instance.GetCache(ContextEnum.SCENE_MONSTER_RENTAL_CONFIRM_GUEST, out cache))
		{
			MonsterRentalConfirmGuestViewModel guestView = cache.GetComponent<MonsterRentalConfirmGuestViewModel>();
			if (guestView.isConnect())
			{
				if (!IsHiding)
				{
					LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
				}
				return false;
			}
		}
		GameObject cache2;
		// The friend full list blocks the banner only when the my page scene is not cached as
		// well.
		if (SceneManager.Instance.GetCache(ContextEnum.SCENE_FRIEND_FULL_LIST, out cache2) && !SceneManager.Instance.GetCache(ContextEnum.SCENE_MYPAGE, out cache))
		{
			if (!IsHiding)
			{
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
			return false;
		}
		return true;
	}
	private void Start()
	{
		// The field is assigned, not subscribed to, so this replaces any earlier handler;
		// OnDestroy clears it again.
		MultiGuildService._Instance.onReceiveGuildNotifyBattleMessage = OnReceiveGuildNotifyBattleMessage;
		flyChat = GetComponentInParent<ModuleFlyChatViewModel>();
		isShowPopUpChoseRule = false;
		GameObject notifyMessage = GameUtil.FindChildName(this.gameObject, "NotifyMessage");
		if (notifyMessage != null)
		{
			RectTransform notifyRect = notifyMessage.GetComponent<RectTransform>();
			if (notifyRect != null)
			{
				// The NotifyMessage child's y is set to 40 once, and its x is kept.
				notifyRect.anchoredPosition = new Vector2(notifyRect.anchoredPosition.x, 40f);
			}
		}
	}
	public string NotifyMessage
	{
		get
		{
			return _notifyMessage;
		}
		set
		{
			// The assigned value is a format argument. The stored and published string is the
			// formatted result.
			_notifyMessage = string.Format(GameDefine.MESAGE_GUILD_MULTI_BATTLE, value);
			NotifyProperty("NotifyMessage", _notifyMessage);
		}
	}
	private void OnReceiveGuildNotifyBattleMessage(Guildprotobuf.GuildNotifyBattleMessage msg)
	{
		// A null message clears both notifies, and ProcessLastNotify then hides the banner.
		if (msg == null)
		{
			lastNotify = null;
			currentNotify = null;
			ProcessLastNotify();
			return;
		}
		// The message is stored before the checks, so it stays pending when the banner cannot show
		// now; a later ProcessLastNotify, ProcessCurrentNotify or transition completion picks it
		// up.
		lastNotify = msg;
		if (!CanShowAndGoViaNotify())
		{
			return;
		}
		if (IsInTransition)
		{
			return;
		}
		ProcessLastNotify();
	}
	/// <summary>
	/// Promotes lastNotify to currentNotify. With the same type, it swaps and shows the banner if
	/// it is hidden. With a different type while the banner is visible, it hides first and runs
	/// again on completion, when the new text is set and the banner slides in.
	/// </summary>
	private void ProcessLastNotify()
	{
		// No pending message: clear the current one and hide.
		if (lastNotify == null)
		{
			currentNotify = null;
			if (!IsHiding)
			{
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
			return;
		}
		// While the banner moves, lastNotify stays pending.
		if (IsInTransition)
		{
			return;
		}
		if (!CanShowAndGoViaNotify())
		{
			return;
		}
		// A message with all four lists empty still becomes current, so a later tap finds nothing
		// to join and just hides the banner.
		if (lastNotify.HostMulti.Count == 0 && lastNotify.HostEvraRioRuleArena.Count == 0 && lastNotify.HostEvraRio.Count == 0 && lastNotify.HostHeroChallenge.Count == 0)
		{
			currentNotify = lastNotify;
			lastNotify = null;
			if (!IsHiding)
			{
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
			return;
		}
		int currentType = GetTypeOfNotify(currentNotify);
		int lastType = GetTypeOfNotify(lastNotify);
		// Same type keeps the existing text; for example, a multi notify followed by another multi
		// notify only swaps the message and slides the banner in if it was hidden.
		if (currentType == lastType)
		{
			currentNotify = lastNotify;
			lastNotify = null;
			if (currentType == 0)
			{
				if (!IsHiding)
				{
					LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
				}
				return;
			}
			if (IsHiding)
			{
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, -35f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
			return;
		}
		// Type changed while visible: the hide tween's completion re-enters this method. By then y
		// is 85, so IsHiding holds and the else branch sets the new text and slides in.
		if (!IsHiding)
		{
			LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition).setOnComplete(ProcessLastNotify);
		}
		else
		{
			currentNotify = lastNotify;
			lastNotify = null;
			// A new type of 0 becomes current and the banner stays hidden, since IsHiding is
			// already true.
			if (lastType == 3)
			{
				NotifyMessage = GameDefine.HEROES_CHALLENGE_ROOM_PARAM;
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, -35f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
			else if (lastType == 2)
			{
				NotifyMessage = GameDefine.EVRARIO_ROOM_PARAM;
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, -35f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
			else if (lastType == 1)
			{
				NotifyMessage = GameDefine.MULTI_ROOM_PARAM;
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, -35f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
			else if (!IsHiding)
			{
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, 85f, 0.2f).setOnUpdate(UpdateAnchoredPosition);
			}
		}
	}
	/// <summary>
	/// Returns 0 for none, 1 for multi, 2 for evrario or rule arena, 3 for hero challenge, with
	/// higher types taking priority. The player's own room does not count. For example, HostMulti
	/// holding only the current room gives 0, while two entries give 1.
	/// </summary>
	private int GetTypeOfNotify(Guildprotobuf.GuildNotifyBattleMessage msg)
	{
		if (msg == null || (msg.HostMulti.Count == 0 && msg.HostEvraRio.Count == 0 && msg.HostEvraRioRuleArena.Count == 0 && msg.HostHeroChallenge.Count == 0))
		{
			return 0;
		}
		if (MultiManager._Instance != null && MultiManager._Instance.CurRoomMsg != null && MultiManager._Instance.CurRoomMsg.Room != null && !string.IsNullOrEmpty(MultiManager._Instance.CurRoomMsg.Room.Id))
		{
			// Room in HostHeroChallenge: type 3 needs a second hero challenge entry; otherwise the
			// lower types decide.
			if (msg.HostHeroChallenge.Contains(MultiManager._Instance.CurRoomMsg.Room.Id))
			{
				if (msg.HostHeroChallenge.Count > 1)
				{
					return 3;
				}
				if (msg.HostEvraRio.Count > 0 || msg.HostEvraRioRuleArena.Count > 0)
				{
					return 2;
				}
				if (msg.HostMulti.Count > 0)
				{
					return 1;
				}
				return 0;
			}
			if (msg.HostEvraRio.Contains(MultiManager._Instance.CurRoomMsg.Room.Id))
			{
				if (msg.HostHeroChallenge.Count > 0)
				{
					return 3;
				}
				// Room in HostEvraRio: a second evrario entry or any rule arena entry gives 2; for
				// example counts of 1 evrario, 0 rule arena and 3 multi give 1.
				if (msg.HostEvraRio.Count >= 2)
				{
					return 2;
				}
				if (msg.HostEvraRioRuleArena.Count > 0)
				{
					return 2;
				}
				if (msg.HostMulti.Count > 0)
				{
					return 1;
				}
				return 0;
			}
			if (msg.HostEvraRioRuleArena.Contains(MultiManager._Instance.CurRoomMsg.Room.Id))
			{
				if (msg.HostHeroChallenge.Count > 0)
				{
					return 3;
				}
				if (msg.HostEvraRioRuleArena.Count >= 2)
				{
					return 2;
				}
				if (msg.HostEvraRio.Count > 0)
				{
					return 2;
				}
				if (msg.HostMulti.Count > 0)
				{
					return 1;
				}
				return 0;
			}
			if (msg.HostMulti.Contains(MultiManager._Instance.CurRoomMsg.Room.Id))
			{
				if (msg.HostHeroChallenge.Count > 0)
				{
					return 3;
				}
				if (msg.HostEvraRio.Count > 0 || msg.HostEvraRioRuleArena.Count > 0)
				{
					return 2;
				}
				if (msg.HostMulti.Count >= 2)
				{
					return 1;
				}
				return 0;
			}
			// The room is in no list, so every entry counts.
			if (msg.HostHeroChallenge.Count > 0)
			{
				return 3;
			}
			if (msg.HostEvraRio.Count > 0 || msg.HostEvraRioRuleArena.Count > 0)
			{
				return 2;
			}
			if (msg.HostMulti.Count > 0)
			{
				return 1;
			}
			return 0;
		}
		else
		{
			// Without a current room id, every entry counts.
			if (msg.HostHeroChallenge.Count > 0)
			{
				return 3;
			}
			if (msg.HostEvraRio.Count > 0 || msg.HostEvraRioRuleArena.Count > 0)
			{
				return 2;
			}
			if (msg.HostMulti.Count > 0)
			{
				return 1;
			}
		}
		return 0;
	}
	public void ProcessCurrentNotify()
	{
		if (RectTransform == null)
		{
			return;
		}
		// Forcing y to 85 first makes IsHiding true and IsInTransition false for the calls below.
		RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, 85f);
		if (!CanShowAndGoViaNotify())
		{
			return;
		}
		if (lastNotify != null)
		{
			ProcessLastNotify();
		}
		else
		{
			// Type 0 adds no branch, so the banner stays hidden.
			int typeOfNotify = GetTypeOfNotify(currentNotify);
			if (typeOfNotify == 3)
			{
				NotifyMessage = GameDefine.HEROES_CHALLENGE_ROOM_PARAM;
				// The completion handler picks up any message that arrived during this slide-in.
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, -35f, 0.2f).setOnUpdate(UpdateAnchoredPosition).setOnComplete(OnTransitionComplete);
			}
			else if (typeOfNotify == 2)
			{
				NotifyMessage = GameDefine.EVRARIO_ROOM_PARAM;
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, -35f, 0.2f).setOnUpdate(UpdateAnchoredPosition).setOnComplete(OnTransitionComplete);
			}
			else if (typeOfNotify == 1)
			{
				NotifyMessage = GameDefine.MULTI_ROOM_PARAM;
				LeanTween.value(this.gameObject, RectTransform.anchoredPosition.y, -35f, 0.2f).setOnUpdate(UpdateAnchoredPosition).setOnComplete(OnTransitionComplete);
			}
		}
	}
	private void OnTransitionComplete()
	{
		// A message that arrived while the banner was sliding in was left pending and is applied
		// now.
		if (lastNotify == null)
		{
			return;
		}
		ProcessLastNotify();
	}
	private void UpdateAnchoredPosition(float value)
	{
		// Tween update callback; keeps x and writes only the tweened y.
		RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, value);
	}
    private void OnDestroy()
    {
        // Clears the handler so the service stops calling into this destroyed component.
        if (MultiGuildService._Instance != null)
        {
            MultiGuildService._Instance.onReceiveGuildNotifyBattleMessage = null;
        }
    }
}
