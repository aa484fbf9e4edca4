/*
 * Shows the reward earned at a growth pack rank. PassParams resets any earlier state and takes a
 * GrowthPackService.RewardResult from args[0]. It looks up the pack and the master reward for the
 * current reward, then builds ListReward and the next-rank text through GetRewardList. BlockOk is
 * raised while the data is prepared and lowered when that is done, or at once when the result has
 * no current reward. Closing hands the same RewardResult back with the cancel code.
 */
using AppData;
using System;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;
using UI;

public class DialogRewardGrowthPackViewModel : DialogContext
{
	public RectTransform RewardList;

	private GrowthPackService.RewardResult _currentRewardResult;
	private int _rankReward;
	[SerializeField] private bool _blockOk;

	MasterGameReward GameReward;
	MasterGrowthPack CurrentGrowthPack;

	/// <summary>
	/// Filled by GetRewardList and capped at LimitRewardShow icons.
	/// </summary>
	public ObservableCollection<RewardPassBonusIcon> ListReward = new ObservableCollection<RewardPassBonusIcon>();
	const int LimitRewardShow = 1;

	public DialogRewardGrowthPackViewModel() { }

	/// <summary>
	/// These services are resolved through SF.Get on every access rather than cached.
	/// </summary>
	public SpecialShopService specialShopService
	{
		get
		{
			return SF.Get<SpecialShopService>();
		}
	}

	public GrowthPackService growthPackService
	{
		get
		{
			return SF.Get<GrowthPackService>();
		}
	}

	public Gamerewardservice gameRewardService
	{
		get
		{
			return SF.Get<Gamerewardservice>();
		}
	}

	public GrowthPackService.RewardResult CurrentRewardResult
	{
		get
		{
			return _currentRewardResult;
		}

		set
		{
			_currentRewardResult = value;
			NotifyProperty("CurrentRewardResult", value);
		}
	}

	public int RankReward
	{
		get
		{
			return _rankReward;
		}

		set
		{
			_rankReward = value;
			NotifyProperty("RankReward", value);
		}
	}

	private string _nextDescription = String.Empty; 
	public string NextDescription
	{
		get
		{
			return _nextDescription;
		}

		set
		{
			_nextDescription = value;
			NotifyProperty("NextDescription", value);
		}
	}

	public bool BlockOk
	{
		get
		{
			return _blockOk;
		}

		set
		{
			_blockOk = value;
			NotifyProperty("BlockOk", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		// Reset lowers BlockOk and clears the old data; BlockOk is then raised at once so the OK
		// action waits during setup.
		Reset();
		BlockOk = true;

		CurrentRewardResult = args[0] as GrowthPackService.RewardResult;
		// Both the result and its CurReward must exist. Otherwise nothing is built, ListReward
		// keeps whatever it held, and BlockOk is lowered.
		if (CurrentRewardResult != null && CurrentRewardResult.CurReward != null)
		{
			CurrentGrowthPack = growthPackService.FindMasterGrowthPack(CurrentRewardResult.GrowthPackId);
			GameReward = gameRewardService.FindById(CurrentRewardResult.CurReward.Id);
			// RankReward is the Num of the current reward.
			RankReward = CurrentRewardResult.CurReward.Num;
			GetRewardList();
		}
		else
		{
			BlockOk = false;
		}
	}

	private void Reset()
	{
		BlockOk = false;
		CurrentRewardResult = null;
		GameReward = null;
		CurrentGrowthPack = null;
		RankReward = 0;
		NextDescription = string.Empty;
	}

	/// <summary>
	/// NextDescription gets the next reward's Num formatted into the next-rank text, or the
	/// no-more-rank text when NextReward is null.
	/// </summary>
	private void GetRewardList()
	{
		if (CurrentRewardResult.NextReward != null)
		{
			NextDescription = string.Format(GameDefine.GROWTH_PACK_NEXT_REWARD_RANK, CurrentRewardResult.NextReward.Num);
		}
		else
		{
			NextDescription = GameDefine.GROWTH_PACK_NO_REWARD_RANK;
		}

		// Cleared first so repeated calls do not stack icons.
		ListReward.Clear();

		// Categories are tried in a fixed order: diamonds, monsters, jewels, materials, quest
		// tickets, items, stamp, gold, then the point and medal currencies. With the limit at 1,
		// only the first present category shows. For example, 0 diamonds, 2 monsters and some gold
		// show only the first monster.
		if (GameReward != null)
		{
			// Diamonds skip the limit check, but the list was just cleared, so it is empty at this
			// point.
			if (GameReward.Diamond > 0)
			{
				ListReward.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_DIAMOND", GameReward.Diamond));
			}

			// Each master list is paired by index with its count list, so the count list needs a
			// matching entry for every index read.
			for (int i = 0; i < GameReward.MasterMonsterList.Count; i++)
			{
				if (ListReward.Count < LimitRewardShow)
				{
					ListReward.Add(new RewardPassBonusIcon(GameReward.MasterMonsterList[i].ThumbnailImageId, GameReward.MonsterList[i].Num));
				}
				else
				{
					break;
				}
			}

			// Jewel icons also pass true and the jewel's skill.
			for (int i = 0; i < GameReward.MasterJewelList.Count; i++)
			{
				if (ListReward.Count < LimitRewardShow)
				{
					ListReward.Add(new RewardPassBonusIcon(GameReward.MasterJewelList[i].Image, GameReward.JewelList[i].Num, true, GameReward.MasterJewelList[i].MasterSkill));
				}
				else
				{
					break;
				}
			}

			// This loop is bounded by MaterialList, the count list, and reads MasterMaterialList
			// at the same index.
			for (int i = 0; i < GameReward.MaterialList.Count; i++)
			{
				if (ListReward.Count < LimitRewardShow)
				{
					ListReward.Add(new RewardPassBonusIcon(GameReward.MasterMaterialList[i].IconId, GameReward.MaterialList[i].Num));
				}
				else
				{
					break;
				}
			}

			for (int i = 0; i < GameReward.MasterQuestTicket.Count; i++)
			{
				if (ListReward.Count < LimitRewardShow)
				{
					ListReward.Add(new RewardPassBonusIcon(GameReward.MasterQuestTicket[i].ImageId, GameReward.QuestTicketList[i].Num));
				}
				else
				{
					break;
				}
			}

			for (int i = 0; i < GameReward.MasterItemList.Count; i++)
			{
				if (ListReward.Count < LimitRewardShow)
				{
					ListReward.Add(new RewardPassBonusIcon(GameReward.MasterItemList[i].IconId, GameReward.ItemList[i].Num));
				}
				else
				{
					break;
				}
			}

			// Add Stamp
			StampService stampService = SF.Get<StampService>();

			// When the stamp lookup returns null, it is skipped; a found stamp always shows a
			// quantity of 1.
			MasterStamp masterStamp = stampService.FindById(GameReward.StampId);

			if (masterStamp != null && ListReward.Count < LimitRewardShow)
			{
				ListReward.Add(new RewardPassBonusIcon(masterStamp.IconId, 1));
			}

			if (GameReward.Gold > 0 && ListReward.Count < LimitRewardShow)
			{
				ListReward.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_GOLD", GameReward.Gold));
            }

			if (GameReward.EvraRioPoint > 0 && ListReward.Count < LimitRewardShow)
			{
				ListReward.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_BATTLE_POINT", GameReward.EvraRioPoint));
			}

			if (GameReward.FriendPoint > 0 && ListReward.Count < LimitRewardShow)
			{
				ListReward.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_FRIEND_POINT", GameReward.FriendPoint));
			}

			if (GameReward.RareMedal > 0 && ListReward.Count < LimitRewardShow)
			{
				ListReward.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_RARE_MEDAL", GameReward.RareMedal));
			}

			if (GameReward.HeroesChallengeMedal > 0 && ListReward.Count < LimitRewardShow)
			{
				ListReward.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_HEROES_CHALLENGE_MEDAL", GameReward.HeroesChallengeMedal));
			}

			if (GameReward.HeroesChallengeResetMedicine > 0 && ListReward.Count < LimitRewardShow)
			{
				ListReward.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_HEROES_CHALLENGE_RESET_MEDICINE", GameReward.HeroesChallengeResetMedicine));
			}
		}
		// Lowered even when GameReward is null and the list stays empty.
		BlockOk = false;
	}

	/// <summary>
	/// Returns CurrentRewardResult to the opener with the cancel code.
	/// </summary>
	public void OnCloseDialog()
	{
		DialogCallBack(GameDefine.DIALOG_CANCEL, CurrentRewardResult);
	}
}
