/*
 * Shows one day's pass-bonus reward. PassParams takes the MasterGameReward, the current day and
 * the remaining days from args. GetRewardList then reads the user's pass bonus from
 * PassBonusService to pick texts and the list position by pass type and package choice. It stages
 * up to two reward icons in TempList in a fixed priority order. DelayAddListReward moves them into
 * the bound ListReward one per second and, for type-two passes, follows them with the chosen
 * monsters due on that day. BlockOk is raised in PassParams and lowered only when that coroutine
 * ends, so the OK action waits for the whole reveal.
 */
using AppData;
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;
using UI;
using static CommonObj;

public class DialogRewardPassBonusViewModel : DialogContext
{
    /// <summary>
    /// Shifted horizontally by pass type in GetRewardList.
    /// </summary>
    public RectTransform RewardList;

    private PassBonusService passBonusService = SF.Get<PassBonusService>();

    [SerializeField] private MasterGameReward _gameReward;
    [SerializeField] private int _currentDay;
    [SerializeField] private bool _blockOk;
    
    /// <summary>
    /// Set in GetRewardList and read again by DelayAddListReward, which starts after it is set.
    /// </summary>
    private UserPassBonus userPassBonus;
    public ObservableCollection<RewardPassBonusIcon> ListReward = new ObservableCollection<RewardPassBonusIcon>();
    /// <summary>
    /// Staging list; ListReward is what the view shows, and it is filled gradually from here.
    /// </summary>
    public List<RewardPassBonusIcon> TempList = new List<RewardPassBonusIcon>();

    [SerializeField] private string _description = String.Empty;
    [SerializeField] private string _description2 = String.Empty;
    [SerializeField] private string _remainDay = String.Empty;
	public DialogRewardPassBonusViewModel() { }

    public MasterGameReward GameReward
    {
        get
        {
            return _gameReward;
        }

        set
        {
            _gameReward = value;
            NotifyProperty("GameReward", value);
        }
    }

    public int CurrentDay
    {
        get
        {
            return _currentDay;
        }

        set
        {
            _currentDay = value;
            NotifyProperty("CurrentDay", value);
        }
    }

    public string Description
    {
        get
        {
            return _description;
        }

        set
        {
            _description = value;
            NotifyProperty("Description", value);
        }
    }

    public string Description2
    {
        get
        {
            return _description2;
        }

        set
        {
            _description2 = value;
            NotifyProperty("Description2", value);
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
        base.PassParams(args);
        BlockOk = true;

        // args[0] is the reward, args[1] must print as an integer day for int.Parse, and args[2]
        // holds the remaining days.
        GameReward = args[0] as MasterGameReward;
        CurrentDay = int.Parse(args[1].ToString());
        // Holds the raw value only until GetRewardList formats it into the full sentence.
        RemainDay = args[2].ToString();
        GetRewardList();
    }

    public void OnCloseDialog()
    {
        DialogCallBack(GameDefine.DIALOG_CANCEL);
    }

    public void GetRewardList()
    {
        userPassBonus = passBonusService.GetUserPassBonus();
		// Type two puts the day text in Description2, clears Description and moves the list to x
		// -80. Every other type uses Description and x -43.
		if (userPassBonus.MasterPassBonus.PassBonusType == MonpassTypeEnum.TYPE_TWO)
		{
			Description = string.Empty;            
            Description2 = string.Format(GameDefine.PASS_BONUS_REWARD_TYPE_2_TODAY, CurrentDay);
			// The two-argument Vector3 keeps the current y and sets z to 0.
			RewardList.localPosition = new Vector3(-80, RewardList.localPosition.y);

            // The remaining-days text differs between single and double packages.
            if (userPassBonus.PackageChoiceType == MonpassPackageChoice.SINGLE)
            {
                RemainDay = String.Format(GameDefine.PASS_BONUS_REWARD_DES_TYPE_2_SINGLE, RemainDay);
            }
            else
            {
                RemainDay = String.Format(GameDefine.PASS_BONUS_REWARD_DES_TYPE_2_DOUBLE, RemainDay);
            }
		}
		else
		{
			Description = string.Format(GameDefine.PASS_BONUS_REWARD_TYPE_1_TODAY, CurrentDay);
            Description2 = string.Empty;
            RemainDay = String.Format(GameDefine.PASS_BONUS_REWARD_DES_TYPE_1, RemainDay);
            RewardList.localPosition = new Vector3(-43, RewardList.localPosition.y);
        }

		// Both lists are cleared before the rebuild, so re-entry does not duplicate icons.
		TempList.Clear();

        ListReward.Clear();

        // Diamonds come first without a cap check. The rest are added only while fewer than two
        // icons are staged. For example, 100 diamonds, one monster and 500 gold stage the diamonds
        // and the monster, and gold is dropped.
        if (GameReward.Diamond > 0)
        {
            TempList.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_DIAMOND", GameReward.Diamond));
        }

        // Each master list is paired by index with its count list, so the two must line up.
        for (int i = 0; i < GameReward.MasterMonsterList.Count; i++)
        {
            if (TempList.Count < 2)
            {
                TempList.Add(new RewardPassBonusIcon(GameReward.MasterMonsterList[i].ThumbnailImageId, GameReward.MonsterList[i].Num));
            }
            else
            {
                break;
            }
        }

        for (int i = 0; i < GameReward.MasterJewelList.Count; i++)
        {
            if (TempList.Count < 2)
            {
                TempList.Add(new RewardPassBonusIcon(GameReward.MasterJewelList[i].Image, GameReward.JewelList[i].Num, true, GameReward.MasterJewelList[i].MasterSkill));
            }
            else
            {
                break;
            }
        }

        // Bounded by MaterialList, the count list, and indexed in step with MasterMaterialList.
        for (int i = 0; i < GameReward.MaterialList.Count; i++)
        {
            if (TempList.Count < 2)
            {
                TempList.Add(new RewardPassBonusIcon(GameReward.MasterMaterialList[i].IconId, GameReward.MaterialList[i].Num));
            }
            else
            {
                break;
            }
        }

        for (int i = 0; i < GameReward.MasterQuestTicket.Count; i++)
        {
            if (TempList.Count < 2)
            {
                TempList.Add(new RewardPassBonusIcon(GameReward.MasterQuestTicket[i].ImageId, GameReward.QuestTicketList[i].Num));
            }
            else
            {
                break;
            }
        }

        for (int i = 0; i < GameReward.MasterItemList.Count; i++)
        {
            if (TempList.Count < 2)
            {
                TempList.Add(new RewardPassBonusIcon(GameReward.MasterItemList[i].IconId, GameReward.ItemList[i].Num));
            }
            else
            {
                break;
            }
        }

        // Add Stamp
        StampService stampService = SF.Get<StampService>();

        // A stamp counts only if the lookup finds it, and it always shows a quantity of 1.
        MasterStamp masterStamp = stampService.FindById(GameReward.StampId);

        if (masterStamp != null && TempList.Count < 2)
        {
            TempList.Add(new RewardPassBonusIcon(masterStamp.IconId, 1));
        }

        if (GameReward.Gold > 0 && TempList.Count < 2)
        {
            TempList.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_GOLD", GameReward.Gold));
        }

        if (GameReward.EvraRioPoint > 0 && TempList.Count < 2)
        {
            TempList.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_BATTLE_POINT", GameReward.EvraRioPoint));
        }

        if (GameReward.FriendPoint > 0 && TempList.Count < 2)
        {
            TempList.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_FRIEND_POINT", GameReward.FriendPoint));
        }

        if (GameReward.RareMedal > 0 && TempList.Count < 2)
        {
            TempList.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_RARE_MEDAL", GameReward.RareMedal));
        }

        // The reveal runs over time, and BlockOk stays true until it finishes.
        StartCoroutine(DelayAddListReward());
    }

    /// <summary>
    /// Adds one staged icon per second. For a type-two double package the loop stops at index 1:
    /// with TempList [diamonds, monster], only the diamonds appear before the chosen monsters.
    /// </summary>
    IEnumerator DelayAddListReward() {
        for (int i = 0; i < TempList.Count; i++)
        {
			if (userPassBonus.MasterPassBonus.PassBonusType == MonpassTypeEnum.TYPE_TWO && userPassBonus.PackageChoiceType == MonpassPackageChoice.DOUBLE && i == 1)
			{
				break;
			}

			ListReward.Add(TempList[i]);
			yield return new WaitForSeconds(1f);
        }

        // Type two then appends the player's chosen monsters that are due on CurrentDay.
        if (userPassBonus.MasterPassBonus.PassBonusType == MonpassTypeEnum.TYPE_TWO) {
            if (userPassBonus.PackageChoiceType == MonpassPackageChoice.SINGLE)
            {
                // Single: takes the first entry for the day with a positive first quantity and
                // uses MonsterChoiceOne. If that monster does not resolve, it keeps scanning later
                // entries.
                foreach(MonsterReceiveDay monster in userPassBonus.MasterPassBonus.ReceiveMonsterSingleList)
                {
                    if (monster.Day == CurrentDay && monster.MonsterFirstQuantity > 0)
                    {
                        MasterMonster monsterTemp = SF.Get<MonsterService>().FindMasterMonsterById(userPassBonus.MonsterChoiceOne);

                        if (monsterTemp != null)
                        {
                            ListReward.Add(new RewardPassBonusIcon(monsterTemp.ThumbnailImageId, monster.MonsterFirstQuantity));
                            yield return new WaitForSeconds(1f);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Double: only the first entry for the day is used. The first slot uses choice one
                // unless it is marked MONSTER_TWO, and the second slot uses choice two unless it
                // is marked MONSTER_ONE. A slot is skipped if its quantity is 0 or its monster
                // does not resolve.
                foreach (MonsterReceiveDay monster in userPassBonus.MasterPassBonus.ReceiveMonsterDoubleList)
                {
                    if (monster.Day == CurrentDay)
                    {
                        if (monster.MonsterFirstQuantity > 0)
                        {
                            string monsId = userPassBonus.MonsterChoiceOne;
                            if (monster.MonsterFirst == MonsterTypeEnum.MONSTER_TWO)
                            {
                                monsId = userPassBonus.MonsterChoiceTwo;
                            }

                            MasterMonster monsterTemp = SF.Get<MonsterService>().FindMasterMonsterById(monsId);

                            if (monsterTemp != null)
                            {
                                ListReward.Add(new RewardPassBonusIcon(monsterTemp.ThumbnailImageId, monster.MonsterFirstQuantity));
                                yield return new WaitForSeconds(1f);
                            }
                        }

                        if (monster.MonsterSecondQuantity > 0)
                        {
                            string monsId = userPassBonus.MonsterChoiceTwo;
                            if (monster.MonsterSecond == MonsterTypeEnum.MONSTER_ONE)
                            {
                                monsId = userPassBonus.MonsterChoiceOne;
                            }

                            MasterMonster monsterTemp = SF.Get<MonsterService>().FindMasterMonsterById(monsId);

                            if (monsterTemp != null)
                            {
                                ListReward.Add(new RewardPassBonusIcon(monsterTemp.ThumbnailImageId, monster.MonsterSecondQuantity));
                                yield return new WaitForSeconds(1f);
                            }
                        }
                        
                        break;
                    }
                }
            }
        }

        // Lowered only after every icon has been revealed.
        BlockOk = false;
    }
}
