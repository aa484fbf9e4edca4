/*
 * Plays the login-bonus stamp board. PassParams takes the reward list, the stamp master record and
 * a cheat flag from args[1] to args[3], and InitReward fills the item slots and the main
 * thumbnail. A coroutine chain then runs: OnShowEffect plays the flare, SwitchNextDay stamps the
 * current day, and SwitchNextDayComplete previews the next day. Every step reads the shared
 * currentDay and listGameReward, so InitReward must run before the chain starts. actionButton is
 * called with false while the chain runs and with true when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Battle;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class AniLoginStamp : MonoBehaviour
{
	public delegate void ActionButton(bool isActive);

	public ActionButton actionButton;

	public GameObject RewardHolder;

	public GameObject RewardItem;

	public GameObject FlareEffect;

	public TMPro.TextMeshProUGUI desc;

	public TMPro.TextMeshProUGUI endDate;

	public Animator aniTextEff;

	public GameObject frameSkill;

	public GameObject normalTitle;

	public GameObject customTitle;

	public Image titleBanner;

	public AudioSource sfxFlare;

	public AudioSource sfxStamp;

	public LoginStampItem[] listItem;

	public Sprite Gold;

	public Sprite Diamond;

	public Sprite RareMedal;

	public Sprite BattlePoint;

	public Sprite FriendPoint;

	public Image MainThumb;

	private List<AppData.MasterGameReward> listGameReward;

	private AppData.MasterLoginBonusStamp masterLoginStamp = null;

	/// <summary>
	/// Zero-based index of the day stamped in this showing. Earlier indices are drawn as already
	/// checked.
	/// </summary>
	private int currentDay;

	private LoginBonusStampService loginStampService = SF.Get<LoginBonusStampService>();

	[HideInInspector]
	public bool isCheat;

	/// <summary>
	/// When args is empty or null, no data is reloaded and only the effect replays with the
	/// previous state. Non-empty args must have at least four elements in the order read below.
	/// </summary>
	public void PassParams(params object[] args)
	{
		if (args != null && args.Length > 0)
		{
			listGameReward = (args[1] as List<AppData.MasterGameReward>);
			masterLoginStamp = (AppData.MasterLoginBonusStamp)args[2];
			isCheat = (bool)args[3];
			InitReward();
		}
		if (frameSkill.activeSelf)
		{
			frameSkill.SetActive(false);
		}
		if (aniTextEff.isInitialized)
		{
			aniTextEff.SetTrigger("IDLE");
		}
		if (actionButton != null)
		{
			actionButton(false);
		}
		StartCoroutine(OnShowEffect());
	}

	public void BeforeHide()
	{
		if (aniTextEff.isInitialized)
		{
			aniTextEff.SetTrigger("IDLE");
		}
		TweenMaterialManager.Instance.StopTweenByName(GameDefine.SKILL_ICON_EFFECT_LOGIN);
	}

	/// <summary>
	/// Waits 1 s, shows the text animation and the flare, then hands off to SwitchNextDay, which
	/// waits a further 2 s.
	/// </summary>
	private IEnumerator OnShowEffect()
	{
		yield return new WaitForSeconds(1f);
		if (aniTextEff.isInitialized)
		{
			aniTextEff.SetTrigger("SHOW");
		}
		PlaySFX(sfxFlare, false, 0.5f);
		// The flare is instantiated without a parent, so the localPosition set below acts as a
		// world position.
		GameObject goEff = UnityEngine.Object.Instantiate(FlareEffect);
		goEff.transform.localPosition = new Vector3(1.2f, -1.13f, 0f);
		goEff.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		goEff.SetActive(true);
		StartCoroutine(SwitchNextDay());
		yield break;
	}

	private void InitReward()
	{
		if (!isCheat && masterLoginStamp != null)
		{
			// The service keeps a day count per stamp Id, and it is turned into a zero-based
			// index. For example, a stored 3 gives currentDay 2, so days 0 and 1 show as checked
			// and index 2 is stamped. A missing entry or a stored 0 gives index 0.
			if (!loginStampService.Days.TryGetValue(masterLoginStamp.Id, out currentDay))
			{
				Debug.LogError("error get day service");
				currentDay = 0;
			}
			if (currentDay > 0)
			{
				currentDay--;
			}
		}
		else
		{
			currentDay = 0;
		}
		if (endDate != null)
		{
			if (masterLoginStamp != null)
			{
				// Times are in milliseconds. For new-user stamps the end is the end of the first
				// day plus (LastDay - 1) whole days, so LastDay 7 adds 6 × 86,400,000 ms. When
				// both flags are set, the comeback block runs second and its value wins.
				long endTime = masterLoginStamp.EndDate;
				if (masterLoginStamp.IsNewUser)
				{
					AppData.UserLoginBonusStamp userLoginBonusStamp = CRUDFactory.GetCRUDByModel<AppData.UserLoginBonusStamp>().FindById(masterLoginStamp.Id);
					if (userLoginBonusStamp != null)
					{
						endTime = userLoginBonusStamp.EndFirstDay() + (long)(24 * 60 * 60 * 1000) * (long)(masterLoginStamp.LastDay - 1);
					}
				}
				if (masterLoginStamp.IsComeBack)
				{
					AppData.UserLoginBonusStamp userLoginBonusStamp = CRUDFactory.GetCRUDByModel<AppData.UserLoginBonusStamp>().FindById(masterLoginStamp.Id);
					if (userLoginBonusStamp != null)
					{
						endTime = userLoginBonusStamp.EndFirstDay() + (long)(24 * 60 * 60 * 1000) * (long)(masterLoginStamp.numDayShowComeBack - 1);
					}
				}
				// A title image id switches to the custom banner. Its sprite is loaded
				// asynchronously and assigned when the callback fires.
				if (!string.IsNullOrEmpty(masterLoginStamp.TitleImageId))
				{
					Battle.Utils.ActiveObject(normalTitle, false);
					Battle.Utils.ActiveObject(customTitle, true);
					TextureManager.Instance.LoadResourceToSprite(masterLoginStamp.TitleImageId, delegate(Sprite sprite)
					{
						titleBanner.sprite = sprite;
					}, false, default(Vector2), default(Vector4));
				}
				else
				{
					Battle.Utils.ActiveObject(normalTitle, true);
					Battle.Utils.ActiveObject(customTitle, false);
				}
				endDate.text = string.Format("期間:{0}まで", TimeHelper.TimeSpanToFullDateTime(endTime));
			}
			else
			{
				endDate.text = string.Empty;
				Battle.Utils.ActiveObject(normalTitle, true);
				Battle.Utils.ActiveObject(customTitle, false);
			}
		}
		// Each reward index is mapped to a slot through calculateIdx, so listItem must hold every
		// mapped slot. With 7 rewards that means at least 10 entries.
		int i = 0;
		int count = listGameReward.Count;
		int accIdx;
		while (i < count)
		{
			accIdx = calculateIdx(i);
			listItem[accIdx].gameObject.SetActive(true);
			AppData.MasterGameReward masterGameReward = listGameReward[i];
			if (i < currentDay)
			{
				OnInitItem(masterGameReward, accIdx, i, true);
			}
			else
			{
				OnInitItem(masterGameReward, accIdx, i, false);
			}
			i++;
		}
	}

	/// <summary>
	/// Checks the reward fields in a fixed order. rewardKinds counts the kinds found, while
	/// numberValue, sprite and iconId keep the values of the last matching kind. RareMedal and
	/// FriendPoint are linked by else-if, so FriendPoint is ignored when RareMedal is set.
	/// </summary>
	private void OnInitItem(AppData.MasterGameReward gameReward, int idx, int day, bool isChecked)
	{
		if (gameReward == null)
		{
			return;
		}
		int numberValue = 0;
		int rewardKinds = 0;
		bool isSpecial = false;
		Sprite sprite = null;
		AppData.MasterSkill masterSkill = null;
		string iconId = string.Empty;
		string imageId = gameReward.ImageId;
		if (gameReward.Diamond > 0)
		{
			numberValue = gameReward.Diamond;
			sprite = Diamond;
			rewardKinds++;
		}
		if (gameReward.MonsterList != null && gameReward.MonsterList.Count > 0)
		{
			numberValue = gameReward.MonsterList[0].Num;
			AppData.MasterMonster masterMonster = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().FindById(gameReward.MonsterList[0].Id);
			iconId = masterMonster.ThumbnailImageId;
			rewardKinds++;
		}
		if (gameReward.JewelList != null && gameReward.JewelList.Count > 0)
		{
			numberValue = gameReward.JewelList[0].Num;
			masterSkill = CRUDFactory.GetCRUDByModel<AppData.MasterSkillJewel>().FindById(gameReward.JewelList[0].Id).MasterSkill;
			iconId = masterSkill.ImageId;
			rewardKinds++;
		}
		if (gameReward.MaterialList != null && gameReward.MaterialList.Count > 0)
		{
			numberValue = gameReward.MaterialList[0].Num;
			AppData.MasterMaterial masterMaterial = CRUDFactory.GetCRUDByModel<AppData.MasterMaterial>().FindById(gameReward.MaterialList[0].Id);
			iconId = masterMaterial.IconId;
			rewardKinds++;
		}
		if (gameReward.QuestTicketList != null && gameReward.QuestTicketList.Count > 0)
		{
			numberValue = gameReward.QuestTicketList[0].Num;
			AppData.MasterQuestTicket masterQuestTicket = CRUDFactory.GetCRUDByModel<AppData.MasterQuestTicket>().FindById(gameReward.QuestTicketList[0].Id);
			iconId = masterQuestTicket.ImageId;
			rewardKinds++;
		}
		if (gameReward.RareMedal > 0)
		{
			numberValue = gameReward.RareMedal;
			sprite = RareMedal;
			rewardKinds++;
		}
		else if (gameReward.FriendPoint > 0)
		{
			numberValue = gameReward.FriendPoint;
			sprite = FriendPoint;
			rewardKinds++;
		}
		if (gameReward.Gold > 0)
		{
			numberValue = gameReward.Gold;
			sprite = Gold;
			rewardKinds++;
		}
		if (gameReward.EvraRioPoint > 0)
		{
			numberValue = gameReward.EvraRioPoint;
			sprite = BattlePoint;
			rewardKinds++;
		}
		if (!string.IsNullOrEmpty(gameReward.ShougoId))
		{
			rewardKinds++;
			numberValue = 1;
			isSpecial = true;
		}
		if (!string.IsNullOrEmpty(gameReward.StampId))
		{
			rewardKinds++;
			numberValue = 1;
			isSpecial = true;
		}
		// A single plain reward drops the reward's ImageId so that its own sprite or icon shows.
		// Bundles, or a title (ShougoId) or stamp (StampId), keep ImageId.
		if (rewardKinds == 1 && !isSpecial)
		{
			imageId = string.Empty;
		}
		// Only the day being stamped now drives the main thumbnail, the description and the skill
		// frame.
		if (day == currentDay)
		{
			if (!string.IsNullOrEmpty(imageId))
			{
				OnLoadMainThumb(imageId);
			}
			else
			{
				if (sprite != null)
				{
					MainThumb.sprite = sprite;
				}
				else
				{
					// With several kinds, no ImageId and no sprite, an empty id is passed, so the
					// main thumbnail is blanked.
					OnLoadMainThumb((rewardKinds <= 1) ? iconId : string.Empty);
				}
				// The skill frame is shown only when the single reward is a skill jewel.
				if (masterSkill != null && rewardKinds == 1)
				{
					frameSkill.SetActive(true);
					frameSkill.GetComponent<BindingContext>().DataInstance = masterSkill;
				}
				else
				{
					frameSkill.SetActive(false);
				}
			}
			desc.text = gameReward.Title;
		}
		LoginStampItem loginStampItem = listItem[idx];
		// A custom image takes priority, and sprite is cleared so that Init shows the image
		// instead.
		if (!string.IsNullOrEmpty(imageId))
		{
			loginStampItem.OnLoadThumb(imageId);
			sprite = null;
		}
		else if (!string.IsNullOrEmpty(iconId))
		{
			loginStampItem.OnLoadThumb((rewardKinds <= 1) ? iconId : string.Empty);
		}
		else
		{
			loginStampItem.OnLoadThumb(string.Empty);
		}
		// Day labels are 1-based. The count text is filled only for exactly one kind, which
		// SwitchNextDayComplete later relies on through numOfItem.
		loginStampItem.Init(sprite, day + 1, (rewardKinds != 1) ? string.Empty : numberValue.ToString(), isChecked, gameReward.Title, masterSkill, imageId);
	}

	/// <summary>
	/// The row holding the current day is moved to last sibling so it draws on top. The split is at
	/// the truncated half: with 7 rewards, (int)3.5 = 3, so days 0–2 use FirstRow and 3–6 use
	/// SecondRow. When currentDay is past the list, nothing is stamped and the button is re-enabled
	/// at once.
	/// </summary>
	private IEnumerator SwitchNextDay()
	{
		yield return new WaitForSeconds(2f);
		if (currentDay < listGameReward.Count)
		{
			var currentDayItem = listItem[calculateIdx(currentDay)];
			if (currentDay < (int)(listGameReward.Count / 2f))
			{
				RewardHolder.transform.GetComponent<RectTransform>().transform.Find("FirstRow").SetAsLastSibling();
			}
			else
			{
				RewardHolder.transform.GetComponent<RectTransform>().transform.Find("SecondRow").SetAsLastSibling();
			}
			currentDayItem.OnGetGift();
			StartCoroutine(SwitchNextDayComplete());
		}
		else if (actionButton != null)
		{
			actionButton(true);
		}
		yield break;
	}

	/// <summary>
	/// The stamp sound plays 0.5 s after OnGetGift. After another 1 s, the next day's slot is
	/// previewed by copying its thumbnail and description, and then that slot's OnNextDay runs 1 s
	/// later. On the last day only the button is re-enabled.
	/// </summary>
	private IEnumerator SwitchNextDayComplete()
	{
		yield return new WaitForSeconds(0.5f);
		PlaySFX(sfxStamp, false, 0.5f);
		yield return new WaitForSeconds(1f);
		int nextDay = currentDay + 1;
		if (nextDay <= listGameReward.Count - 1)
		{
			var nextDayItem = listItem[calculateIdx(nextDay)];
			MainThumb.sprite = nextDayItem.ThumbIcon.sprite;
			desc.text = nextDayItem.description;
			if (aniTextEff.isInitialized)
			{
				aniTextEff.SetTrigger("NEXT");
			}
			if (string.IsNullOrEmpty(nextDayItem.globalID))
			{
				// The skill frame returns only for an item without a globalID that has a skill and
				// a non-empty count, meaning a single-kind reward.
				if (nextDayItem.masterSkill != null && !string.IsNullOrEmpty(nextDayItem.numOfItem))
				{
					frameSkill.SetActive(true);
					frameSkill.GetComponent<BindingContext>().DataInstance = nextDayItem.masterSkill;
				}
				else
				{
					frameSkill.SetActive(false);
				}
			}
			else
			{
				frameSkill.SetActive(false);
			}
			yield return new WaitForSeconds(1f);
			nextDayItem.OnNextDay();
		}
		if (actionButton != null)
		{
			actionButton(true);
		}
		yield break;
	}

	public void OnConfirmBtnClick()
	{
		OnResetContent();
	}

	/// <summary>
	/// An empty id sets a fresh empty Sprite instead of loading anything.
	/// </summary>
	private void OnLoadMainThumb(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			MainThumb.sprite = new Sprite();
			return;
		}
		TextureManager.Instance.LoadResourceToSprite(id, delegate(Sprite sprite)
		{
			MainThumb.sprite = sprite;
		}, false, default(Vector2), default(Vector4));
	}

	/// <summary>
	/// For the 7-reward layout, indices above 2 skip three slots: 0–2 map to slots 0–2, 3 maps to 6
	/// and 6 maps to 9. Other counts map straight through.
	/// </summary>
	private int calculateIdx(int accIdx)
	{
		int offset = 0;
		int idx = accIdx;
		if (listGameReward.Count == 7)
		{
			offset = 3;
		}
		if (idx > 2)
		{
			idx += offset;
		}
		return idx;
	}

	/// <summary>
	/// Advances the day and replays the chain without calling InitReward, so the item states from
	/// the last init stay as they are.
	/// </summary>
	public void CheatNextDay()
	{
		currentDay++;
		StartCoroutine(OnShowEffect());
	}

	/// <summary>
	/// Resets and hides every slot, including any left active by an earlier, larger reward list.
	/// </summary>
	private void OnResetContent()
	{
		for (int i = 0; i < listItem.Length; i++)
		{
			listItem[i].OnReset();
			listItem[i].gameObject.SetActive(false);
		}
	}

	private void PlaySFX(AudioSource audioSource, bool isDucking = false, float duckValue = 0.5f)
	{
		if (audioSource != null)
		{
			SoundManager._Instance.PlayWithDucking(audioSource, isDucking, duckValue);
		}
	}
}
