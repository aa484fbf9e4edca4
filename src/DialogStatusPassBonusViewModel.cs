/*
 * Fills a status dialog for a day-by-day pass bonus. PassParams takes the user's pass package and
 * reads the remaining days and the current day from PassBonusService. It then builds the next-day
 * reward icons, the list of the other days' rewards and the type-specific labels. GetNextReward
 * and GetRewardList both turn each reward into icons through GetRewardItem, which reads the
 * package and currentIndex, so both must be set first. CheckUiStatus wraps the raw day numbers in
 * format strings and, for TYPE_TWO packages, shows one or two chosen monster thumbnails. The
 * button handlers report 0 for close, 1 for the first monster and 2 for the second through
 * DialogCallBack.
 */
using System;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using UI;
using UnityEngine;

public class DialogStatusPassBonusViewModel : DialogContext
{
	public GameObject MainPanel;

	[SerializeField]
	private bool _isShowCurrentReward;

	[SerializeField]
	private bool _isShowSecondMonster;

	/// <summary>
	/// Set only by PassParams; GetRewardItem and CheckUiStatus dereference it, so they need a
	/// non-null package to have been passed first.
	/// </summary>
	private AppData.UserPassBonus PassBonusPackage;

	/// <summary>
	/// Count of days already received, taken from PassBonusService.CurrentDay; day labels are
	/// one-based, so the next day is shown as currentIndex + 1.
	/// </summary>
	private int currentIndex;

	private PassBonusService passBonusService = SF.Get<PassBonusService>();

	public ObservableCollection<RewardPassBonus> ListReward = new ObservableCollection<RewardPassBonus>();

	public ObservableCollection<RewardPassBonusIcon> ListNextReward = new ObservableCollection<RewardPassBonusIcon>();

	[SerializeField]
	private string _remainDay = string.Empty;

	[SerializeField]
	private string _nextIndex = string.Empty;

	[SerializeField]
	private string _effectDay = string.Empty;

	[SerializeField]
	private string _imageMonster1 = string.Empty;

	[SerializeField]
	private string _imageMonster2 = string.Empty;

	[SerializeField]
	private string _titleHeader = string.Empty;

	/// <summary>
	/// Value of currentIndex when ListReward was last built; it starts at -1 so the first
	/// GetRewardList call builds the list for any non-negative currentIndex.
	/// </summary>
	private int preReward = -1;

	public bool IsShowCurrentReward
	{
		get
		{
			return _isShowCurrentReward;
		}
		set
		{
			_isShowCurrentReward = value;
			NotifyProperty("IsShowCurrentReward", value);
		}
	}

	public bool IsShowSecondMonster
	{
		get
		{
			return _isShowSecondMonster;
		}
		set
		{
			_isShowSecondMonster = value;
			NotifyProperty("IsShowSecondMonster", value);
		}
	}

	public string RemainDay
	{
		get
		{
			return _remainDay;
		}
		set
		{
			_remainDay = value;
			NotifyProperty("RemainDay", value);
		}
	}

	public string NextIndex
	{
		get
		{
			return _nextIndex;
		}
		set
		{
			_nextIndex = value;
			NotifyProperty("NextIndex", value);
		}
	}

	public string EffectDay
	{
		get
		{
			return _effectDay;
		}
		set
		{
			_effectDay = value;
			NotifyProperty("EffectDay", value);
		}
	}

	public string ImageMonster1
	{
		get
		{
			return _imageMonster1;
		}
		set
		{
			_imageMonster1 = value;
			NotifyProperty("ImageMonster1", value);
		}
	}

	public string ImageMonster2
	{
		get
		{
			return _imageMonster2;
		}
		set
		{
			_imageMonster2 = value;
			NotifyProperty("ImageMonster2", value);
		}
	}

	public string TitleHeader
	{
		get
		{
			return _titleHeader;
		}
		set
		{
			_titleHeader = value;
			NotifyProperty("TitleHeader", value);
		}
	}

	public DialogStatusPassBonusViewModel()
	{
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// A wrong-typed first argument gives null, and then nothing below runs, so the values
		// bound from the previous showing stay on screen.
		PassBonusPackage = args[0] as AppData.UserPassBonus;
		if (PassBonusPackage != null)
		{
			RemainDay = passBonusService.RemainDay().ToString();
			currentIndex = passBonusService.CurrentDay();
			NextIndex = (currentIndex + 1).ToString();
			GetNextReward();
			GetRewardList();
			// CheckUiStatus must follow the raw assignments above because it formats RemainDay and
			// NextIndex in place; running it twice would wrap the text a second time.
			CheckUiStatus();
			EffectDay = PassBonusPackage.MasterPassBonus.EffectDay.ToString();
		}
	}

	public void CheckUiStatus()
	{
		// Any type other than TYPE_TWO uses the TYPE_1 texts and leaves TitleHeader, the monster
		// images and IsShowSecondMonster unchanged.
		if (PassBonusPackage.MasterPassBonus.PassBonusType != MonpassTypeEnum.TYPE_TWO)
		{
			RemainDay = string.Format(GameDefine.PASS_BONUS_STATUS_TYPE_1, RemainDay);
			NextIndex = string.Format(GameDefine.PASS_BONUS_REWARD_TYPE_1, NextIndex);
			return;
		}
		NextIndex = string.Format(GameDefine.PASS_BONUS_REWARD_TYPE_2, NextIndex);
		// Any choice type other than SINGLE is shown with the two-monster layout.
		if (PassBonusPackage.PackageChoiceType == MonpassPackageChoice.SINGLE)
		{
			TitleHeader = GameDefine.PASS_BONUS_HEADER_SINGLE;
			AppData.MasterMonster masterMonster = SF.Get<MonsterService>().FindMasterMonsterById(PassBonusPackage.MonsterChoiceOne);
			// When the monster is not found, the image keeps whatever value it had before.
			if (masterMonster != null)
			{
				ImageMonster1 = masterMonster.ThumbnailImageId;
			}
			IsShowSecondMonster = false;
			RemainDay = string.Format(GameDefine.PASS_BONUS_STATUS_SINGLE, RemainDay);
		}
		else
		{
			TitleHeader = GameDefine.PASS_BONUS_HEADER_DOUBLE;
			AppData.MasterMonster firstMonster = SF.Get<MonsterService>().FindMasterMonsterById(PassBonusPackage.MonsterChoiceOne);
			if (firstMonster != null)
			{
				ImageMonster1 = firstMonster.ThumbnailImageId;
			}
			AppData.MasterMonster secondMonster = SF.Get<MonsterService>().FindMasterMonsterById(PassBonusPackage.MonsterChoiceTwo);
			if (secondMonster != null)
			{
				ImageMonster2 = secondMonster.ThumbnailImageId;
			}
			IsShowSecondMonster = true;
			RemainDay = string.Format(GameDefine.PASS_BONUS_STATUS_DOUBLE, RemainDay);
		}
	}

	public void OnDetailMonsterClick()
	{
		// Sends the same code as OnDetailMonster1Click, so the caller cannot tell these two
		// buttons apart.
		DialogCallBack(1);
	}

	public void OnDetailMonster1Click()
	{
		DialogCallBack(1);
	}

	public void OnDetailMonster2Click()
	{
		DialogCallBack(2);
	}

	public void OnCloseDialog()
	{
		DialogCallBack(0);
	}

	public void GetNextReward()
	{
		ListNextReward.Clear();
		AppData.MasterGameReward nextReward = passBonusService.GetNextReward();
		if (nextReward != null)
		{
			IsShowCurrentReward = true;
			List<RewardPassBonusIcon> icons = new List<RewardPassBonusIcon>();
			GetRewardItem(nextReward, icons, false, true);
			foreach (RewardPassBonusIcon item in icons)
			{
				ListNextReward.Add(item);
			}
			// Only the height changes and the width is kept: the panel is 385 high with the
			// next-reward row and 515 without it.
			MainPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(MainPanel.GetComponent<RectTransform>().sizeDelta.x, 385f);
		}
		else
		{
			IsShowCurrentReward = false;
			MainPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(MainPanel.GetComponent<RectTransform>().sizeDelta.x, 515f);
		}
	}

	public void GetRewardList()
	{
		// Skips the rebuild when the day has not changed since the last build, so repeated calls
		// for the same day keep the existing ListReward.
		if (preReward != currentIndex)
		{
			ListReward.Clear();
			int dayIndex = 0;
			List<RewardPassBonus> rewards = new List<RewardPassBonus>();
			List<AppData.MasterGameReward> currentListRewardExceptNext = passBonusService.GetCurrentListRewardExceptNext();
			for (int i = 0; i < currentListRewardExceptNext.Count; i++)
			{
				// Entries before currentIndex are counted as already received.
				bool isGotReward = i < currentIndex;
				// The next day is left out of this list, so its label number is skipped. With
				// currentIndex 2 and four entries, the labels are 1, 2, 4 and 5, and the first two
				// are marked received.
				if (dayIndex == currentIndex)
				{
					dayIndex++;
				}
				List<RewardPassBonusIcon> icons = new List<RewardPassBonusIcon>();
				GetRewardItem(currentListRewardExceptNext[i], icons, isGotReward, false, dayIndex + 1);
				rewards.Add(new RewardPassBonus((dayIndex + 1).ToString(), icons, isGotReward));
				dayIndex++;
			}
			// Puts upcoming days first, then received days in reverse. With currentIndex 2 and
			// four entries the order is rewards[2], rewards[3], rewards[1], rewards[0].
			for (int j = currentIndex; j < rewards.Count; j++)
			{
				ListReward.Add(rewards[j]);
			}
			for (int k = currentIndex - 1; k >= 0; k--)
			{
				ListReward.Add(rewards[k]);
			}
			preReward = currentIndex;
		}
	}

	public void GetRewardItem(AppData.MasterGameReward reward, List<RewardPassBonusIcon> icons, bool isGotReward = false, bool isNextDay = false, int dayindex = 0)
	{
		// Diamonds are added before any cap check, so when present they always take the first
		// slot.
		if (reward.Diamond > 0)
		{
			icons.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_DIAMOND", reward.Diamond, false, null, isGotReward));
		}
		for (int i = 0; i < reward.MasterMonsterList.Count; i++)
		{
			// Monsters, jewels, materials, tickets and items each stop as soon as two icons exist.
			// Each Master list is read by the same index as its paired count list, so the paired
			// list must be at least as long.
			if (icons.Count < 2)
			{
				icons.Add(new RewardPassBonusIcon(reward.MasterMonsterList[i].ThumbnailImageId, reward.MonsterList[i].Num, false, null, isGotReward));
				continue;
			}
			break;
		}
		for (int j = 0; j < reward.MasterJewelList.Count; j++)
		{
			if (icons.Count < 2)
			{
				icons.Add(new RewardPassBonusIcon(reward.MasterJewelList[j].Image, reward.JewelList[j].Num, true, reward.MasterJewelList[j].MasterSkill, isGotReward));
				continue;
			}
			break;
		}
		for (int k = 0; k < reward.MaterialList.Count; k++)
		{
			if (icons.Count < 2)
			{
				// Material icons are built with the received flag false whatever isGotReward is.
				icons.Add(new RewardPassBonusIcon(reward.MasterMaterialList[k].IconId, reward.MaterialList[k].Num, false, null, false));
				continue;
			}
			break;
		}
		for (int l = 0; l < reward.MasterQuestTicket.Count; l++)
		{
			if (icons.Count < 2)
			{
				icons.Add(new RewardPassBonusIcon(reward.MasterQuestTicket[l].ImageId, reward.QuestTicketList[l].Num, false, null, isGotReward));
				continue;
			}
			break;
		}
		for (int m = 0; m < reward.MasterItemList.Count; m++)
		{
			if (icons.Count < 2)
			{
				icons.Add(new RewardPassBonusIcon(reward.MasterItemList[m].IconId, reward.ItemList[m].Num, false, null, isGotReward));
				continue;
			}
			break;
		}
		// The cap is checked once for this whole block. With one icon already present, a reward
		// with gold and friend points ends up with three icons.
		if (icons.Count < 2)
		{
			// A stamp that is not found adds no icon.
			AppData.MasterStamp masterStamp = SF.Get<StampService>().FindById(reward.StampId);
			if (masterStamp != null)
			{
				icons.Add(new RewardPassBonusIcon(masterStamp.IconId, 1, false, null, isGotReward));
			}
			if (reward.Gold > 0)
			{
				icons.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_GOLD", reward.Gold, false, null, isGotReward));
			}
			if (reward.EvraRioPoint > 0)
			{
				icons.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_BATTLE_POINT", reward.EvraRioPoint, false, null, isGotReward));
			}
			if (reward.FriendPoint > 0)
			{
				icons.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_FRIEND_POINT", reward.FriendPoint, false, null, isGotReward));
			}
			if (reward.RareMedal > 0)
			{
				icons.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_RARE_MEDAL", reward.RareMedal, false, null, isGotReward));
			}
		}
		// Only TYPE_TWO packages add the chosen monsters. Those icons are appended after the cap,
		// so the cap never limits them.
		if (PassBonusPackage.MasterPassBonus.PassBonusType != MonpassTypeEnum.TYPE_TWO)
		{
			return;
		}
		// The day matches a one-based label: rows pass their label through dayindex, while the
		// next-day call sets isNextDay and uses currentIndex + 1, for example day 3 when
		// currentIndex is 2.
		int day = dayindex;
		if (isNextDay)
		{
			day = currentIndex + 1;
		}
		if (PassBonusPackage.PackageChoiceType == MonpassPackageChoice.SINGLE)
		{
			foreach (CommonObj.MonsterReceiveDay receiveMonsterSingle in PassBonusPackage.MasterPassBonus.ReceiveMonsterSingleList)
			{
				// Entries for the day with a zero quantity are passed over and the search
				// continues; the first entry with a quantity adds one icon and ends the search.
				if (receiveMonsterSingle.Day == day && receiveMonsterSingle.MonsterFirstQuantity > 0)
				{
					AppData.MasterMonster masterMonster = SF.Get<MonsterService>().FindMasterMonsterById(PassBonusPackage.MonsterChoiceOne);
					if (masterMonster != null)
					{
						icons.Add(new RewardPassBonusIcon(masterMonster.ThumbnailImageId, receiveMonsterSingle.MonsterFirstQuantity, false, null, isGotReward));
					}
					break;
				}
			}
			return;
		}
		foreach (CommonObj.MonsterReceiveDay receiveMonsterDouble in PassBonusPackage.MasterPassBonus.ReceiveMonsterDoubleList)
		{
			// Only the first entry for the day is used, even if both of its quantities are zero.
			if (receiveMonsterDouble.Day == day)
			{
				if (receiveMonsterDouble.MonsterFirstQuantity > 0)
				{
					string firstMonsterId = PassBonusPackage.MonsterChoiceOne;
					// MonsterFirst picks which chosen monster fills the first slot and defaults to
					// choice one; MonsterSecond below defaults to choice two, so one entry can
					// give two icons of the same monster.
					if (receiveMonsterDouble.MonsterFirst == MonsterTypeEnum.MONSTER_TWO)
					{
						firstMonsterId = PassBonusPackage.MonsterChoiceTwo;
					}
					AppData.MasterMonster firstMonster = SF.Get<MonsterService>().FindMasterMonsterById(firstMonsterId);
					if (firstMonster != null)
					{
						icons.Add(new RewardPassBonusIcon(firstMonster.ThumbnailImageId, receiveMonsterDouble.MonsterFirstQuantity, false, null, isGotReward));
					}
				}
				if (receiveMonsterDouble.MonsterSecondQuantity > 0)
				{
					string secondMonsterId = PassBonusPackage.MonsterChoiceTwo;
					if (receiveMonsterDouble.MonsterSecond == MonsterTypeEnum.MONSTER_ONE)
					{
						secondMonsterId = PassBonusPackage.MonsterChoiceOne;
					}
					AppData.MasterMonster secondMonster = SF.Get<MonsterService>().FindMasterMonsterById(secondMonsterId);
					if (secondMonster != null)
					{
						icons.Add(new RewardPassBonusIcon(secondMonster.ThumbnailImageId, receiveMonsterDouble.MonsterSecondQuantity, false, null, isGotReward));
					}
				}
				break;
			}
		}
	}
}
