/*
 * Shows the detail dialog for one pass bonus package, with three tabs: per-day single rewards,
 * per-day double rewards and recommended monsters. PassParams stores the package from args[0],
 * fills the bound EffectDay and Description texts and builds all three observable collections
 * through GetRewardList. GetRewardList skips the rebuild when the same package id was the last one
 * built. OnSelectTab moves the FrameSelect highlight and flips the three IsShow flags so only one
 * panel shows. Button handlers report Close, No or Yes through DialogCallBack, while a monster tap
 * opens a sub-dialog and blocks further taps until that sub-dialog's close callback runs.
 */
using System.Collections.Generic;
using UI;

public class DialogPassBonusDetail : DialogContext
{
    /// <summary>
    /// Horizontal offset of the tab highlight on local x: tab 1 sits at -195, tab 2 at 0 and tab 3
    /// at +195.
    /// </summary>
    private float posFrameSelect = 195f;
    public UnityEngine.Transform FrameSelect;
    [UnityEngine.SerializeField] private AppData.MasterPassBonus _passBonusPackage;
    [UnityEngine.SerializeField] private bool _isShowSingleReward;
    [UnityEngine.SerializeField] private bool _isShowDoubleReward;
    [UnityEngine.SerializeField] private bool _isShowMonsterTab;

    private PassBonusService passBonusService = SF.Get<PassBonusService>();
    private MonsterService monsterService = SF.Get<MonsterService>();

    public Foundation.Databinding.Model.ObservableCollection<RewardPassBonus> ListReward = new Foundation.Databinding.Model.ObservableCollection<RewardPassBonus>();
    public Foundation.Databinding.Model.ObservableCollection<RewardPassBonus> ListRewardDouble = new Foundation.Databinding.Model.ObservableCollection<RewardPassBonus>();
    public Foundation.Databinding.Model.ObservableCollection<RecommendMonster> ListRewardMonster = new Foundation.Databinding.Model.ObservableCollection<RecommendMonster>();

    /// <summary>
    /// Id of the package whose rewards are currently in the three lists; GetRewardList compares
    /// against it to avoid rebuilding the same package.
    /// </summary>
    private string _bonusPackageId = string.Empty;
    /// <summary>
    /// Latch that lets only one monster sub-dialog open at a time; a tap clears it, and
    /// OnCloseSubDialog or a new PassParams sets it again.
    /// </summary>
    private bool isCanClick = true;

    [UnityEngine.SerializeField] private string _effectDay = string.Empty;
    [UnityEngine.SerializeField] private string _description = string.Empty;

    /// <summary>
    /// 1: is single reward
    /// 2: is double reward
    /// 3: is monster list
    /// </summary>
    private int SelectedType = 1;

    /// <summary>
    /// Each setter below stores the value and calls NotifyProperty with the property name so bound
    /// views refresh; the name string must match the binding.
    /// </summary>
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

    public AppData.MasterPassBonus PassBonusPackage
    {
        get
        {
            return _passBonusPackage;
        }
        set
        {
            _passBonusPackage = value;
            NotifyProperty("PassBonusPackage", value);
        }
    }

    public bool IsShowSingleReward
    {
        get
        {
            return _isShowSingleReward;
        }
        set
        {
            _isShowSingleReward = value;
            NotifyProperty("IsShowSingleReward", value);
        }
    }

    public bool IsShowDoubleReward
    {
        get
        {
            return _isShowDoubleReward;
        }
        set
        {
            _isShowDoubleReward = value;
            NotifyProperty("IsShowDoubleReward", value);
        }
    }

    public bool IsShowMonsterTab
    {
        get
        {
            return _isShowMonsterTab;
        }
        set
        {
            _isShowMonsterTab = value;
            NotifyProperty("IsShowMonsterTab", value);
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();

        // Every load starts on the single-reward tab with the other two panels hidden.
        SelectedType = 1;
        IsShowSingleReward = true;
        IsShowDoubleReward = false;
        IsShowMonsterTab = false;
       
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // The next line dereferences the package, so a missing or differently typed args[0] throws
        // there.
        PassBonusPackage = args[0] as AppData.MasterPassBonus;
        EffectDay = PassBonusPackage.EffectDay.ToString();
        Description = PassBonusPackage.RewardPopupTitle;
        GetRewardList();
        // Re-enables monster taps in case an earlier showing left the latch closed.
        isCanClick = true;
    }

    public void OnSelectTab(int tabIndex)
    {
        // Re-selecting the current tab returns early without touching the highlight or the flags.
        if (tabIndex == SelectedType)
        {
            return;
        }
        SelectedType = tabIndex;
        // Tab 1 puts the highlight at x = -195 and tab 2 at 0. Any other index, such as 3, puts it
        // at +195 and shows the monster list; y is kept each time.
        if (tabIndex == 1)
        {
            FrameSelect.localPosition = new UnityEngine.Vector3(-posFrameSelect, FrameSelect.localPosition.y);
            IsShowSingleReward = true;
            IsShowDoubleReward = false;
            IsShowMonsterTab = false;
        }
        else if(tabIndex == 2)
        {
            FrameSelect.localPosition = new UnityEngine.Vector3(0f, FrameSelect.localPosition.y);
            IsShowSingleReward = false;
            IsShowDoubleReward = true;
            IsShowMonsterTab = false;
        }
        else
        {
            FrameSelect.localPosition = new UnityEngine.Vector3(posFrameSelect, FrameSelect.localPosition.y);
            IsShowSingleReward = false;
            IsShowDoubleReward = false;
            IsShowMonsterTab = true;
        }
    }

    public void OnCloseDialog()
    {
        // The caller tells the buttons apart by the ButtonHandle value: Close here, No for the
        // monster-detail button and Yes for buy.
        DialogCallBack((int)DialogBase.ButtonHandle.Close);
    }

    public void OnDetailMonsterClick()
    {
        DialogCallBack((int)DialogBase.ButtonHandle.No);
    }

    public void OnBuyBtnClick()
    {
      DialogCallBack((int)DialogBase.ButtonHandle.Yes);
    }

    public void OnMonsterDetailClick(Foundation.Databinding.View.BindingContext data)
    {
        // Taps while a sub-dialog is open are ignored.
        if (isCanClick)
        {
            isCanClick = false;
            RecommendMonster monsterInfo = data.DataInstance as RecommendMonster;
            if (monsterInfo != null)
            {
                // Opens the info dialog with the tapped monster's Id and a true flag;
                // OnCloseSubDialog is wrapped as its callback so the latch reopens when it closes.
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_INFO_PASS_BONUS, CreateCallBacks(OnCloseSubDialog), monsterInfo.CurMonster.Id,true);
            }
        }
    }

    public void OnCloseSubDialog(params object[] args)
    {
        isCanClick = true;
    }

    public void GetRewardList()
    {
        // Rebuild only when the package differs from the last one built; reopening on the same
        // package keeps the existing lists.
        if (_bonusPackageId != PassBonusPackage.Id)
        {
            ListReward.Clear();
            ListRewardDouble.Clear();
            ListRewardMonster.Clear();

            List<AppData.MasterGameReward> listGameReward = new List<AppData.MasterGameReward>();
            // Entry i of this list is the reward for day i + 1; that day number labels the row and
            // is matched against the ReceiveMonster lists below.
            listGameReward = passBonusService.GetAllReward(PassBonusPackage.Id);

            for (int i = 0; i < listGameReward.Count; i++)
            {
                //Single reward
                AppData.MasterGameReward it = listGameReward[i];

                // The single-reward row takes main icons in priority order: diamonds, then
                // monsters, jewels, materials, quest tickets and items, each loop stopping once
                // two icons are held.
                List<RewardPassBonusIcon> listReward1 = new List<RewardPassBonusIcon>();
                if (it.Diamond > 0)
                {
                    listReward1.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_DIAMOND", it.Diamond, false, null));
                }
                for (int j = 0; j < it.MasterMonsterList.Count; j++)
                {
                    if (listReward1.Count < 2)
                    {
                        // The count comes from MonsterList at the same index, so each Master list
                        // and its count list must be parallel; the same pairing holds for jewels,
                        // materials, tickets and items below.
                        listReward1.Add(new RewardPassBonusIcon(it.MasterMonsterList[j].ThumbnailImageId, it.MonsterList[j].Num, false, null));
                    }
                    else
                    {
                        break;
                    }
                }
                for (int j = 0; j < it.MasterJewelList.Count; j++)
                {
                    if (listReward1.Count < 2)
                    {
                        // Jewel icons are the only ones flagged as skills, and they carry the
                        // jewel's MasterSkill.
                        listReward1.Add(new RewardPassBonusIcon(it.MasterJewelList[j].Image, it.JewelList[j].Num, true, it.MasterJewelList[j].MasterSkill));
                    }
                    else
                    {
                        break;
                    }
                }
                for (int j = 0; j < it.MaterialList.Count; j++)
                {
                    if (listReward1.Count < 2)
                    {
                        listReward1.Add(new RewardPassBonusIcon(it.MasterMaterialList[j].IconId, it.MaterialList[j].Num, false, null));
                    }
                    else
                    {
                        break;
                    }

                }
                for (int j = 0; j < it.MasterQuestTicket.Count; j++)
                {
                    if (listReward1.Count < 2)
                    {
                        listReward1.Add(new RewardPassBonusIcon(it.MasterQuestTicket[j].ImageId, it.QuestTicketList[j].Num, false, null));
                    }
                    else
                    {
                        break;
                    }
                }
                for (int j = 0; j < it.MasterItemList.Count; j++)
                {
                    if (listReward1.Count < 2)
                    {
                        listReward1.Add(new RewardPassBonusIcon(it.MasterItemList[j].IconId, it.ItemList[j].Num, false, null));
                    }
                    else
                    {
                        break;
                    }
                }
                // Stamp, gold, battle point, friend point and rare medal are considered only when
                // fewer than two icons were found; inside this block every one of them that
                // applies is added.
                if (listReward1.Count < 2)
                {
                    // A stamp counts as one icon with quantity 1, so its NumReward text stays
                    // blank.
                    AppData.MasterStamp masterTempMedal = SF.Get<StampService>().FindById(it.StampId);
                    if (masterTempMedal != null)
                    {
                        listReward1.Add(new RewardPassBonusIcon(masterTempMedal.IconId, 1, false, null));
                    }
                    if (it.Gold > 0)
                    {
                        listReward1.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_GOLD", it.Gold, false, null));
                    }
                    if (it.EvraRioPoint > 0)
                    {
                        listReward1.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_BATTLE_POINT", it.EvraRioPoint, false, null));
                    }
                    if (it.FriendPoint > 0)
                    {
                        listReward1.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_FRIEND_POINT", it.FriendPoint, false, null));
                    }
                    if (it.RareMedal > 0)
                    {
                        listReward1.Add(new RewardPassBonusIcon(TextureManager.PREFIX + "GIFT_RARE_MEDAL", it.RareMedal, false, null));
                    }
                }

                //Double reward
                List<RewardPassBonusIcon> listReward2 = new List<RewardPassBonusIcon>();
                // The double row starts from the first single icon only. It is taken before the
                // single-day monster is appended, so that monster never appears in the double row.
                if (listReward1.Count > 0)
                {
                    listReward2.Add(listReward1[0]);
                }


                // Adds at most one generic monster icon for this day, from the first matching
                // entry with a positive quantity; the last argument makes the icon show the sample
                // text.
                foreach (CommonObj.MonsterReceiveDay single in PassBonusPackage.ReceiveMonsterSingleList)
                {
                    if (single.Day == i + 1 && single.MonsterFirstQuantity > 0)
                    {
                        listReward1.Add(new RewardPassBonusIcon(TextureManager.PREFIX + GameDefine.DEFAULT_MONSTER, single.MonsterFirstQuantity, false, null, false, true));
                        break;
                    }
                }

                ListReward.Add(new RewardPassBonus((i + 1).ToString(),listReward1));

                // Only the first entry for this day is used, and it can add a first and a second
                // generic monster icon, each needing a nonzero id and a positive quantity.
                // Example: day 3 with MonsterFirstQuantity 2 and no second monster gives the first
                // single icon plus one monster icon labelled x2.
                foreach (CommonObj.MonsterReceiveDay monsterDay in PassBonusPackage.ReceiveMonsterDoubleList)
                {
                    if (monsterDay.Day == i + 1)
                    {
                        if (monsterDay.MonsterFirst != 0 && monsterDay.MonsterFirstQuantity > 0)
                        {
                            listReward2.Add(new RewardPassBonusIcon(TextureManager.PREFIX + GameDefine.DEFAULT_MONSTER, monsterDay.MonsterFirstQuantity, false, null, false, true));
                        }

                        if (monsterDay.MonsterSecond != 0 && monsterDay.MonsterSecondQuantity > 0)
                        {
                            listReward2.Add(new RewardPassBonusIcon(TextureManager.PREFIX + GameDefine.DEFAULT_MONSTER_2, monsterDay.MonsterSecondQuantity, false, null, false, true));
                        }
                        break;
                    }
                }



                ListRewardDouble.Add(new RewardPassBonus((i + 1).ToString(), listReward2));
            }

            // Recommended monsters follow MonsterChoiceSorted order; ids with no master monster
            // are skipped.
            foreach (CommonObj.ItemContentPriority monster in PassBonusPackage.MonsterChoiceSorted)
            {
                AppData.MasterMonster monsterTemp = monsterService.FindMasterMonsterById(monster.Id);
                if (monsterTemp != null)
                {
                    ListRewardMonster.Add(new UI.RecommendMonster(monsterTemp, false, monster.Content, false, 0, false));

                }
            }

            // The id is recorded only after all three lists are filled.
            _bonusPackageId = PassBonusPackage.Id;
        }
    }
}
