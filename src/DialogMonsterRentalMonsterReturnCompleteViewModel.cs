/*
 * Shows the result after a rented monster comes back. PassParams takes one UserLeaseReward and
 * fills UserName from its embedded user info, or asks the server and continues in OnCheck. Either
 * path then runs CreatGiftList, which claims the reward, deletes the lease record, resizes the
 * panel and creates one row per gift under RewardHolder. IsReadyShow is false from the start of
 * PassParams until that list is built, and AfterShow reports the reward Id once the dialog is
 * visible. OnClickOK applies any EXP to the monster or returns YES, then destroys every created
 * row.
 */
using AppData;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DialogMonsterRentalMonsterReturnCompleteViewModel : DialogContext
{

	/// <summary>
	/// Backing fields for the bound properties; each setter below stores the value and then calls
	/// NotifyProperty with the property's name.
	/// </summary>
	private int _friendPoint;

	private bool _isHaveGift;

	private long _exp;

	private bool _isHaveExp;

	private bool _isHaveFriendPoint;

	private UserLeaseReward _userLeaseReward;

	private string _userName;

	private bool _isReadyShow;

	/// <summary>
	/// Rows created by CreatGiftList, kept here so DestroyObject can remove them when the dialog
	/// closes.
	/// </summary>
	List<GameObject> Reward = new List<GameObject>();

	/// <summary>
	/// Parent for every reward row; rows are attached with worldPositionStays false, so they take
	/// the holder's layout space.
	/// </summary>
	public GameObject RewardHolder;

	/// <summary>
	/// Template for rows that show one Image and one Text, used for currency, material, monster and
	/// ticket gifts.
	/// </summary>
	public GameObject RewardItem;

	/// <summary>
	/// Template for jewel gifts, whose BindingContext is given the jewel's MasterSkill.
	/// </summary>
	public GameObject RewardItemSkill;

	public Sprite Gold;

	public Sprite Diamond;

	public Sprite RareMedal;

	public Sprite Battle;

	/// <summary>
	/// Resized by CreatGiftList: 617.3 by 815 when gift rows exist, 617.3 by 350 when there are
	/// none.
	/// </summary>
	public RectTransform rectTransform;

	public int FriendPoint
	{
		get
		{
			return this._friendPoint;
		}
		set
		{
			this._friendPoint = value;
			this.NotifyProperty("FriendPoint", value);
		}
	}

	public bool IsHaveGift
	{
		get
		{
			return this._isHaveGift;
		}
		set
		{
			this._isHaveGift = value;
			this.NotifyProperty("IsHaveGift", value);
		}
	}

	public long Exp
	{
		get
		{
			return this._exp;
		}
		set
		{
			this._exp = value;
			this.NotifyProperty("Exp", value);
		}
	}

	public bool IsHaveExp
	{
		get
		{
			return this._isHaveExp;
		}
		set
		{
			this._isHaveExp = value;
			this.NotifyProperty("IsHaveExp", value);
		}
	}

	public bool IsHaveFriendPoint
	{
		get
		{
			return this._isHaveFriendPoint;
		}
		set
		{
			this._isHaveFriendPoint = value;
			this.NotifyProperty("IsHaveFriendPoint", value);
		}
	}

	public UserLeaseReward UserLeaseReward
	{
		get
		{
			return this._userLeaseReward;
		}
		set
		{
			this._userLeaseReward = value;
			this.NotifyProperty("UserLeaseReward", value);
		}
	}

	public string UserName
	{
		get
		{
			return this._userName;
		}
		set
		{
			this._userName = value;
			this.NotifyProperty("UserName", value);
		}
	}

	/// <summary>
	/// Read only; it is set in PassParams, OnCheck and CreatGiftList.
	/// </summary>
	public override bool IsReadyShow
	{
		get
		{
			return this._isReadyShow;
		}
	}

	/// <summary>
	/// Needs exactly one argument, a UserLeaseReward; with any other count it returns after the
	/// base call and leaves all state as it was.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		if (args == null || args.Length != 1)
			return;
		// Clears results from an earlier use; IsHaveGift starts true and is cleared only when
		// CreatGiftList finds nothing to list.
		this._isReadyShow = false;
		this.Exp = 0L;
		this.FriendPoint = 0;
		this.IsHaveFriendPoint = false;
		this.IsHaveExp = false;
		this.IsHaveGift = true;
		this.UserLeaseReward = (UserLeaseReward) args[0];
		// With the nickname already present the list is built at once; otherwise the rented user's
		// id is looked up and building waits for OnCheck.
		if (this.UserLeaseReward.UserInfoCommon != null)
		{
			this.UserName = this.UserLeaseReward.UserInfoCommon.Nickname;
			this.CreatGiftList();
			this._isReadyShow = true;
		}
		else
		{
			List<string> userIds = new List<string>();
			userIds.Add(this.UserLeaseReward.UserRentId);
			SF.Get<UserInfoCommonService>().GetUserInfoCommonFromServer(userIds, new System.Action<UserInfoService.UserInfoResult>(this.OnCheck));
		}
	}

	/// <summary>
	/// Passes the reward Id to UpdateReward only after the dialog has been shown.
	/// </summary>
	public override void AfterShow()
	{
		base.AfterShow();
		SF.Get<UserLeaseService>().UpdateReward(this.UserLeaseReward.Id);
	}

	/// <summary>
	/// Takes the first returned nickname; on a null or empty result UserName keeps its old value,
	/// but the list is still built so the dialog becomes ready.
	/// </summary>
	public void OnCheck(UserInfoService.UserInfoResult user)
	{
		if (user != null && user.userInfoCommonLst != null && user.userInfoCommonLst.Count > 0)
			this.UserName = user.userInfoCommonLst[0].Nickname;
		this.CreatGiftList();
		this._isReadyShow = true;
	}

	/// <summary>
	/// SendGift produces the reward, and DeleteUserLeaseReward runs straight after it whatever the
	/// result, so this must run once per reward.
	/// </summary>
	private void CreatGiftList()
	{
		UserLeaseRewardService.RewardRental reward = SF.Get<UserLeaseRewardService>().SendGift(this.UserLeaseReward);
		SF.Get<UserLeaseRewardService>().DeleteUserLeaseReward(UserLeaseReward.Id, null);
		// Starts at the tall size and shrinks to 350 on either early return below.
		rectTransform.sizeDelta = new Vector2(617.3f, 815f);
		if (reward == null)
		{
			rectTransform.sizeDelta = new Vector2(617.3f, 350f);
			this.IsHaveGift = false;
			return;
		}
		// EXP is recorded before the gift-list check. A reward with EXP 500 and an empty list
		// gives IsHaveExp true, Exp 500, IsHaveGift false and a 350-high panel.
		if (reward.EXP > 0L)
		{
			this.IsHaveExp = true;
			this.Exp = reward.EXP;
		}
		if (reward.UserGiftLst == null || reward.UserGiftLst.Count == 0)
		{
			rectTransform.sizeDelta = new Vector2(617.3f, 350f);
			this.IsHaveGift = false;
			return;
		}
		if (reward.UserGiftLst != null)
		{
			// Gift types fall into four groups. Friend points only set properties, and the last
			// such gift wins. Currencies use a fixed sprite. Jewels use the skill template.
			// Materials, monsters and tickets load an icon by id. Any other type adds no row.
			for (int i = 0; i < reward.UserGiftLst.Count; i++)
			{
				if (reward.UserGiftLst[i].PresentType == RewardTypeEnum.FRIEND_POINT)
				{
					this.IsHaveFriendPoint = true;
					this.FriendPoint = reward.UserGiftLst[i].FriendPoint;
				}
				else if (reward.UserGiftLst[i].PresentType == RewardTypeEnum.WAI_WAI_POINT)
				{
					string title = string.Format(GameDefine.WAI_WAI_POINT, reward.UserGiftLst[i].EvraRioPoint);
					InitSpecialReward(Battle, title);
				}
				else if (reward.UserGiftLst[i].PresentType == RewardTypeEnum.RARE_MEDAL)
				{
					string title = string.Format(GameDefine.RARE_MEDAL, reward.UserGiftLst[i].RareMedal);
					InitSpecialReward(RareMedal, title);
				}
				else if (reward.UserGiftLst[i].PresentType == RewardTypeEnum.DIAMOND)
				{
					string title = string.Format(GameDefine.DIAMOND, reward.UserGiftLst[i].Diamond);
					InitSpecialReward(Diamond, title);
				}
				else if (reward.UserGiftLst[i].PresentType == RewardTypeEnum.GOLD)
				{
					string title = string.Format(GameDefine.GOLD, reward.UserGiftLst[i].Gold);
					InitSpecialReward(Gold, title);
				}
				else if (reward.UserGiftLst[i].PresentType == RewardTypeEnum.JEWEL)
				{
					// The title takes the master jewel title and the count, and the bound skill is
					// looked up from JewelObj.Id.
					string title = string.Format(GameDefine.JEWEL, reward.UserGiftLst[i].MasterSkillJewel.Title, reward.UserGiftLst[i].JewelObj.Num);
					GameObject rewardRow = null;
					rewardRow = Instantiate(RewardItemSkill);
					rewardRow.SetActive(true);
					Reward.Add(rewardRow);
					MasterSkillJewel jewel = CRUDFactory.GetCRUDByModel<MasterSkillJewel>().FindById(reward.UserGiftLst[i].JewelObj.Id);
					rewardRow.GetComponent<Foundation.Databinding.View.BindingContext>().DataInstance = jewel.MasterSkill;
					rewardRow.GetComponentInChildren<Text>().text = title;
					rewardRow.transform.SetParent(RewardHolder.transform, false);
				}
				else if (reward.UserGiftLst[i].PresentType == RewardTypeEnum.MATERIAL)
				{
					string title = string.Format(GameDefine.JEWEL, reward.UserGiftLst[i].MasterMaterial.Title, reward.UserGiftLst[i].MaterialObj.Num);
					// The icon id comes from the master record found by MaterialObj.Id; monsters
					// and tickets below do the same with their own master tables.
					string IconId = CRUDFactory.GetCRUDByModel<MasterMaterial>().FindById(reward.UserGiftLst[i].MaterialObj.Id).IconId;
					InitIemReward(IconId, title);
				}
				else if (reward.UserGiftLst[i].PresentType == RewardTypeEnum.MONSTER)
				{
					string title = string.Format(GameDefine.MONSTER, reward.UserGiftLst[i].MasterMonster.Title, reward.UserGiftLst[i].MonsterObj.Num);
					string monsterImageId = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(reward.UserGiftLst[i].MonsterObj.Id).ThumbnailImageId;
					InitIemReward(monsterImageId, title);
				}
				else if (reward.UserGiftLst[i].PresentType == RewardTypeEnum.TICKET)
				{
					string title = string.Format(GameDefine.TICKET, reward.UserGiftLst[i].MasterQuestTicket.Title, reward.UserGiftLst[i].QuestTicketObj.Num);
					string questImageId = CRUDFactory.GetCRUDByModel<MasterQuestTicket>().FindById(reward.UserGiftLst[i].QuestTicketObj.Id).ImageId;
					InitIemReward(questImageId, title);
				}
			}
		}
		this._isReadyShow = true;
	}

	/// <summary>
	/// Attaches the row before activating it, then OnAddReward sets the text and requests the icon.
	/// </summary>
	public void InitIemReward(string imgId, string title)
	{
		GameObject rewardRow = null;
		rewardRow = Instantiate(RewardItem);
		rewardRow.transform.SetParent(RewardHolder.transform, false);
		rewardRow.SetActive(true);
		Reward.Add(rewardRow);
		OnAddReward(rewardRow, imgId, title);
	}

	/// <summary>
	/// Currency rows get their sprite directly, so no load is needed.
	/// </summary>
	public void InitSpecialReward(Sprite imgId, string title)
	{
		GameObject rewardRow = null;
		rewardRow = Instantiate(RewardItem);
		rewardRow.SetActive(true);
		Reward.Add(rewardRow);
		rewardRow.GetComponentInChildren<Image>().sprite = imgId;
		rewardRow.GetComponentInChildren<Text>().text = title;
		rewardRow.transform.SetParent(RewardHolder.transform, false);
	}

	/// <summary>
	/// The Image is captured in the delegate, so the sprite is applied whenever TextureManager
	/// calls back, possibly after the row was destroyed.
	/// </summary>
	public void OnAddReward(GameObject currenObj, string imageId, string objectName)
	{
		Image Target = currenObj.GetComponentInChildren<Image>();
		Text titile = currenObj.GetComponentInChildren<Text>();
		titile.text = objectName;
		TextureManager.Instance.LoadResourceToSprite(imageId, delegate (Sprite sprite)
		{
			OnSpriteLoaded(Target, sprite);
		});
	}

	/// <summary>
	/// The Unity null check also catches a destroyed Image. The colour is reset to white, the
	/// sprite is set, and a 0.01 s LeanTween.value runs from the old colour at zero alpha to the
	/// old colour.
	/// </summary>
	public void OnSpriteLoaded(Image Target, Sprite sprite)
	{
		if (Target == null)
			return;
		Color currColor = Target.color;
		Target.color = Color.white;
		if (Target != null)
		{
			Target.sprite = sprite;
			LeanTween.value(gameObject, new Color(currColor.r, currColor.g, currColor.b, 0.0f), currColor, 0.01f);
		}
	}

	/// <summary>
	/// With EXP and a monster, the monster is levelled by Exp and the strengthen result scene opens
	/// without DialogCallBack. Without EXP it returns YES. With EXP but no UserMonster, only the
	/// rows are destroyed.
	/// </summary>
	public void OnClickOK()
	{
		if (IsHaveExp)
		{
			StrengthenBL bl = new StrengthenBL();
			StrengthenBL.StrengthenBLResult result = new StrengthenBL.StrengthenBLResult();
			if (UserLeaseReward.UserMonster != null)
			{
				// Read before MonsterLevelUp runs and passed to the result scene together with the
				// level-up result.
				var monster = UserLeaseReward.UserMonster.MonsterClone;
				result = bl.MonsterLevelUp(UserLeaseReward.UserMonster, Exp, true);
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN_RESULT, new object[] { ContextEnum.SCENE_MYPAGE, " ", result.MasterSkillUnlock, monster, result.UserBusinessResult, false });
			}
		}
		else
		{
			DialogCallBack((int)BaseContext.ResultType.YES);
		}
		DestroyObject();
	}

	/// <summary>
	/// Walks backwards so RemoveAt never shifts an index still to be visited, leaving Reward empty.
	/// </summary>
	void DestroyObject()
	{
		if (Reward != null && Reward.Count > 0)
		{
			for (int i = Reward.Count - 1; i > -1; i--)
			{
				GameObject rewardRow = Reward[i].gameObject;
				Reward.RemoveAt(i);
				Destroy(rewardRow);
			}
		}
	}
}
